/*
 * A coroutine yield instruction that suspends the coroutine until the given GameEvent is published
 * once. It subscribes under its own subscriber id when constructed, and removes that subscription
 * on the first publish.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.Utils.GameEvents
{
    public class WaitForEvent : CustomYieldInstruction
    {
        private readonly int _subscriberId;

        private GameEvent _gameEvent;

        private bool _isPublished;

        public WaitForEvent(GameEvent gameEvent)
        {
            // A fresh id from EventsListener lets this instance later remove exactly its own
            // subscription.
            _subscriberId = EventsListener.GetNextSubscriberId();
            _gameEvent = gameEvent;
            _gameEvent.Subscribe(_subscriberId, OnPublish);
        }

        /// <summary>
        /// Unity polls this value each frame and resumes the coroutine once it turns false.
        /// </summary>
        public override bool keepWaiting
        {
            get { return !_isPublished; }
        }

        private void OnPublish()
        {
            _isPublished = true;
            // Unsubscribing on the first publish means later publishes no longer reach this
            // instance.
            _gameEvent.UnSubscribe(_subscriberId);
        }
    }
}
