/*
 * Extension methods that let any MonoBehaviour subscribe to, subscribe with a delay to, or
 * unsubscribe from GameEvents with zero, one or two arguments. Every call first obtains an
 * EventsListener component on the same GameObject and forwards its arguments to that listener
 * unchanged. Because an existing listener is reused, all MonoBehaviours on one GameObject share a
 * single EventsListener and its subscriptions.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.Utils.GameEvents
{
    public static class MonoBehaviourSubscribeExtensions
    {
        /// <summary>
        /// Returns the EventsListener already on the GameObject if there is one, and otherwise adds
        /// a new one. Unity's overloaded null comparison treats a destroyed component as absent.
        /// </summary>
        private static EventsListener CreateEventsListener(MonoBehaviour monoBehaviour)
        {
            var eventsListener = monoBehaviour.GetComponent<EventsListener>();
            // AddComponent changes the GameObject itself, so the first call on an object leaves a
            // permanent listener behind.
            return eventsListener != null ? eventsListener : monoBehaviour.gameObject.AddComponent<EventsListener>();
        }

        public static void Subscribe(this MonoBehaviour monoBehaviour, GameEvent gameEvent, Action action)
        {
            var eventsListener = CreateEventsListener(monoBehaviour);
            eventsListener.Subscribe(gameEvent, action);
        }

        public static void Subscribe<TArgs>(this MonoBehaviour monoBehaviour, GameEvent<TArgs> gameEvent, Action<TArgs> action)
        {
            var eventsListener = CreateEventsListener(monoBehaviour);
            eventsListener.Subscribe(gameEvent, action);
        }

        public static void Subscribe<TArgs1, TArgs2>(this MonoBehaviour monoBehaviour, GameEvent<TArgs1, TArgs2> gameEvent, Action<TArgs1, TArgs2> action)
        {
            var eventsListener = CreateEventsListener(monoBehaviour);
            eventsListener.Subscribe(gameEvent, action);
        }

        /// <summary>
        /// The delay value is passed to EventsListener.SubscribeWithDelay unchanged.
        /// </summary>
        public static void SubscribeWithDelay(this MonoBehaviour monoBehaviour, GameEvent gameEvent, Action action, float delay)
        {
            var eventsListener = CreateEventsListener(monoBehaviour);
            eventsListener.SubscribeWithDelay(gameEvent, action, delay);
        }

        public static void SubscribeWithDelay<TArgs>(this MonoBehaviour monoBehaviour, GameEvent<TArgs> gameEvent, Action<TArgs> action, float delay)
        {
            var eventsListener = CreateEventsListener(monoBehaviour);
            eventsListener.SubscribeWithDelay(gameEvent, action, delay);
        }

        public static void SubscribeWithDelay<TArgs1, TArgs2>(this MonoBehaviour monoBehaviour, GameEvent<TArgs1, TArgs2> gameEvent, Action<TArgs1, TArgs2> action, float delay)
        {
            var eventsListener = CreateEventsListener(monoBehaviour);
            eventsListener.SubscribeWithDelay(gameEvent, action, delay);
        }

        /// <summary>
        /// Unsubscribing also goes through CreateEventsListener, so calling it on an object with no
        /// listener first adds an empty one.
        /// </summary>
        public static void UnSubscribe(this MonoBehaviour monoBehaviour, GameEvent gameEvent)
        {
            var eventsListener = CreateEventsListener(monoBehaviour);
            eventsListener.UnSubscribe(gameEvent);
        }

        public static void UnSubscribe<TArgs>(this MonoBehaviour monoBehaviour, GameEvent<TArgs> gameEvent)
        {
            var eventsListener = CreateEventsListener(monoBehaviour);
            eventsListener.UnSubscribe(gameEvent);
        }

        public static void UnSubscribe<TArgs1, TArgs2>(this MonoBehaviour monoBehaviour, GameEvent<TArgs1, TArgs2> gameEvent)
        {
            var eventsListener = CreateEventsListener(monoBehaviour);
            eventsListener.UnSubscribe(gameEvent);
        }
    }
}
