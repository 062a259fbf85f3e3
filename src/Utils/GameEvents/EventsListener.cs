/*
 * Gives each listener component an id from a static counter shared by all listeners, and makes
 * every subscription under that id. Each Add also stores the event's UnSubscribe as a callback, so
 * OnDestroy can clear this listener from every event it joined without keeping the events
 * themselves. The delayed variants subscribe a wrapper that defers the real handler, and the
 * handler's arguments are captured at publish time.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Utils.GameEvents
{
    /// <summary>
    /// Holds every subscription of its GameObject under one subscriber id and drops them all when
    /// destroyed. Delayed handlers run on this listener, so they stop with its GameObject.
    /// </summary>
    public class EventsListener : MonoBehaviour
    {
        /// <summary>
        /// Pre-incremented, so the first id handed out is 1.
        /// </summary>
        private static int _lastSubscriberId;

        /// <summary>
        /// Set once by the field initialiser, so every handler this listener adds shares one id.
        /// </summary>
        private readonly int _subscriberId = GetNextSubscriberId();
        /// <summary>
        /// Gets one entry per Add call, so subscribing twice to one event stores two entries; the
        /// second call finds nothing left to remove.
        /// </summary>
        private readonly List<Action<int>> _unSubscribers = new List<Action<int>>();

        public static int GetNextSubscriberId()
        {
            return ++_lastSubscriberId;
        }

        private void Add<TAction>(GameEventBase<TAction> gameEvent, TAction action) where TAction : Delegate
        {
            gameEvent.Subscribe(_subscriberId, action);
            _unSubscribers.Add(gameEvent.UnSubscribe);
        }

        public void Subscribe(GameEvent gameEvent, Action action)
        {
            Add(gameEvent, action);
        }

        public void Subscribe<TArgs>(GameEvent<TArgs> gameEvent, Action<TArgs> action)
        {
            Add(gameEvent, action);
        }

        public void Subscribe<TArgs1, TArgs2>(GameEvent<TArgs1, TArgs2> gameEvent, Action<TArgs1, TArgs2> action)
        {
            Add(gameEvent, action);
        }

        public void SubscribeWithDelay(GameEvent gameEvent, Action action, float delay)
        {
            Add(gameEvent, () => this.Invoke(action, delay));
        }

        public void SubscribeWithDelay<TArgs>(GameEvent<TArgs> gameEvent, Action<TArgs> action, float delay)
        {
            Add(gameEvent, args => this.Invoke(() => action(args), delay));
        }

        public void SubscribeWithDelay<TArgs1, TArgs2>(GameEvent<TArgs1, TArgs2> gameEvent, Action<TArgs1, TArgs2> action, float delay)
        {
            Add(gameEvent, (args1, args2) => this.Invoke(() => action(args1, args2), delay));
        }

        public void UnSubscribe(GameEvent gameEvent)
        {
            // Removes the handlers now but leaves the stored callback in place, so OnDestroy calls
            // this event's UnSubscribe again, where it matches nothing.
            gameEvent.UnSubscribe(_subscriberId);
        }

        public void UnSubscribe<TArgs>(GameEvent<TArgs> gameEvent)
        {
            gameEvent.UnSubscribe(_subscriberId);
        }

        public void UnSubscribe<TArgs1, TArgs2>(GameEvent<TArgs1, TArgs2> gameEvent)
        {
            gameEvent.UnSubscribe(_subscriberId);
        }

        public void OnDestroy()
        {
            _unSubscribers.ForEach(a => a(_subscriberId));
            // Cleared so that a second OnDestroy call does nothing.
            _unSubscribers.Clear();
        }
    }
}
