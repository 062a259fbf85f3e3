/*
 * Runs a tween as a MonoBehaviour added to the target object. A static Create adds the component
 * and sets its duration, and fluent setters add a delay and finish actions. Unity's per-frame
 * Update turns elapsed time into progress t and passes it to the subclass's Apply. Begin runs
 * once, on the first frame past the delay, so subclasses capture their starting values then and
 * not at creation. Finishing or Break marks the tween finished and destroys the component;
 * WaitForFinish returns a coroutine instruction that waits until IsRunning turns false.
 */
using System;
using UnityEngine;

namespace TweenPeaks.Tweens
{
    /// <summary>
    /// A component that changes its GameObject over time, advancing with Time.deltaTime while the
    /// object is active, and removes itself at the end. A broken tween stops where it is and does
    /// not call its finish actions.
    /// </summary>
    public abstract class TweenBase : MonoBehaviour
    {
        private float _duration;
        private float _delay;
        /// <summary>
        /// Counts from creation, so it includes the delay.
        /// </summary>
        private float _elapsed;
        private bool _isStarted;
        private bool _isFinished;
        private Action _onFinish;

        protected static T Create<T>(GameObject gameObject, float duration) where T : TweenBase
        {
            var tween = gameObject.AddComponent<T>();
            tween._duration = duration;
            return tween;
        }

        public bool IsRunning()
        {
            return !_isFinished;
        }

        public TweenBase OnFinish(Action action)
        {
            // Using += lets several actions combine; they run in the order they were added.
            _onFinish += action;
            return this;
        }

        public TweenBase SetDelay(float delay)
        {
            _delay = delay;
            return this;
        }

        public CustomYieldInstruction WaitForFinish()
        {
            return new WaitForTween(this);
        }

        /// <summary>
        /// Reads the starting values, once the delay has passed.
        /// </summary>
        protected virtual void Begin()
        {
        }

        /// <summary>
        /// Applies progress t from 0 to 1.
        /// </summary>
        protected abstract void Apply(float t);

        public void Update()
        {
            if (_isFinished)
            {
                return;
            }

            _elapsed += Time.deltaTime;
            if (_elapsed < _delay)
            {
                return;
            }

            if (!_isStarted)
            {
                _isStarted = true;
                Begin();
            }

            // Progress after the delay: with delay 0.5 and duration 2, an elapsed time of 1.5
            // gives t = 0.5. A duration of 0 or less jumps straight to 1 on the first frame past
            // the delay.
            var t = _duration <= 0 ? 1 : Mathf.Clamp01((_elapsed - _delay) / _duration);
            Apply(t);
            if (t >= 1)
            {
                _isFinished = true;
                // Destroy takes effect at the end of the frame, so the finish actions below still
                // run on a live component and may start a new tween on the same object.
                Destroy(this);
                if (_onFinish != null)
                {
                    _onFinish();
                }
            }
        }

        public void Break()
        {
            // Setting the flag ends any WaitForFinish and stops further Apply calls, even before
            // Destroy takes effect.
            _isFinished = true;
            Destroy(this);
        }

        public static void BreakAll(GameObject gameObject)
        {
            gameObject.BreakAll<TweenBase>();
        }

        private class WaitForTween : CustomYieldInstruction
        {
            private readonly TweenBase _tween;

            public WaitForTween(TweenBase tween)
            {
                _tween = tween;
            }

            public override bool keepWaiting
            {
                get { return _tween.IsRunning() && _tween != null; }
            }
        }
    }

    public static class TweenExtensions
    {
        public static void BreakAll(this GameObject gameObject)
        {
            gameObject.BreakAll<TweenBase>();
        }

        public static void BreakAll<T>(this GameObject gameObject) where T : TweenBase
        {
            // GetComponents<T> also returns subclasses of T, so BreakAll<TweenBase> stops every
            // tween on the object.
            foreach (var tween in gameObject.GetComponents<T>())
            {
                tween.Break();
            }
        }
    }
}
