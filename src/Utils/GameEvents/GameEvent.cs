using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets.Scripts.Utils.GameEvents
{
    /// <summary>
    /// Subscribers are kept by id, so one id may hold several handlers and drops them all at once.
    /// Handlers run in subscription order over a snapshot: a handler may subscribe or unsubscribe
    /// during a publish, and one unsubscribed during it is not called.
    /// </summary>
    public abstract class GameEventBase<TAction> where TAction : Delegate
    {
        private class Subscription
        {
            public int SubscriberId;
            public TAction Action;
            public bool IsRemoved;
        }

        private readonly List<Subscription> _subscriptions = new List<Subscription>();

        public void Subscribe(int subscriberId, TAction action)
        {
            _subscriptions.Add(new Subscription { SubscriberId = subscriberId, Action = action });
        }

        public void UnSubscribe(int subscriberId)
        {
            foreach (var subscription in _subscriptions.Where(a => a.SubscriberId == subscriberId).ToList())
            {
                subscription.IsRemoved = true;
                _subscriptions.Remove(subscription);
            }
        }

        protected IEnumerable<TAction> GetHandlers()
        {
            return _subscriptions.ToList().Where(a => !a.IsRemoved).Select(a => a.Action);
        }
    }

    public class GameEvent : GameEventBase<Action>
    {
        /// <summary>
        /// The subscription lives as long as the MonoBehaviour's EventsListener.
        /// </summary>
        public void Subscribe(MonoBehaviour monoBehaviour, Action action)
        {
            monoBehaviour.Subscribe(this, action);
        }

        public void Publish()
        {
            foreach (var handler in GetHandlers())
            {
                handler();
            }
        }
    }

    public class GameEvent<T> : GameEventBase<Action<T>>
    {
        public void Subscribe(MonoBehaviour monoBehaviour, Action<T> action)
        {
            monoBehaviour.Subscribe(this, action);
        }

        public void Publish(T args)
        {
            foreach (var handler in GetHandlers())
            {
                handler(args);
            }
        }
    }

    public class GameEvent<T1, T2> : GameEventBase<Action<T1, T2>>
    {
        public void Subscribe(MonoBehaviour monoBehaviour, Action<T1, T2> action)
        {
            monoBehaviour.Subscribe(this, action);
        }

        public void Publish(T1 args1, T2 args2)
        {
            foreach (var handler in GetHandlers())
            {
                handler(args1, args2);
            }
        }
    }
}
