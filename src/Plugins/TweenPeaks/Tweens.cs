/*
 * Concrete tweens built on TweenBase. Each has a static Run that creates the component and stores
 * its target, a Begin that captures the starting state once the delay ends, and an Apply that
 * interpolates from that state by t. They move a transform, pass an interpolated number to a
 * callback, scale a transform, or fade the alpha of UI graphics.
 */
using System;
using Assets.Scripts.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace TweenPeaks.Tweens
{
    /// <summary>
    /// Moves to a position, the world one unless SetLocal(true).
    /// </summary>
    public class MoveToTween : TweenBase
    {
        private Vector3 _from;
        private Vector3 _to;
        /// <summary>
        /// Read in both Begin and Apply, so SetLocal must be called before the delay ends to use
        /// the same space for the start and the target.
        /// </summary>
        private bool _isLocal;

        public static MoveToTween Run(GameObject gameObject, Vector3 to, float duration)
        {
            var tween = Create<MoveToTween>(gameObject, duration);
            tween._to = to;
            return tween;
        }

        public MoveToTween SetLocal(bool isLocal)
        {
            _isLocal = isLocal;
            return this;
        }

        protected override void Begin()
        {
            _from = _isLocal ? transform.localPosition : transform.position;
        }

        protected override void Apply(float t)
        {
            var position = Vector3.Lerp(_from, _to, t);
            if (_isLocal)
            {
                transform.localPosition = position;
            }
            else
            {
                transform.position = position;
            }
        }
    }

    /// <summary>
    /// Passes a value going from one number to another, int or float, to an action.
    /// </summary>
    public class ValueTween : TweenBase
    {
        private Action<float> _apply;

        public static ValueTween Run<T>(GameObject gameObject, T from, T to, float duration, Action<T> onUpdate)
        {
            var tween = Create<ValueTween>(gameObject, duration);
            var fromValue = Convert.ToSingle(from);
            var toValue = Convert.ToSingle(to);
            // The value is interpolated as a float and converted back on each frame. For int,
            // Convert rounds to the nearest value with ties to even: from 0 to 10 at t = 0.25
            // gives 2.5, which becomes 2.
            tween._apply = t => onUpdate((T)Convert.ChangeType(Mathf.Lerp(fromValue, toValue, t), typeof(T)));
            return tween;
        }

        protected override void Apply(float t)
        {
            _apply(t);
        }
    }

    /// <summary>
    /// Scales to a uniform size, or along x only.
    /// </summary>
    public class ScaleTween : TweenBase
    {
        private Vector3 _from;
        private float _to;
        private bool _isXOnly;

        public static ScaleTween Run(GameObject gameObject, float scale, float duration)
        {
            var tween = Create<ScaleTween>(gameObject, duration);
            tween._to = scale;
            return tween;
        }

        public static ScaleTween RunX(GameObject gameObject, float scaleX, float duration)
        {
            var tween = Run(gameObject, scaleX, duration);
            tween._isXOnly = true;
            return tween;
        }

        protected override void Begin()
        {
            _from = transform.localScale;
        }

        protected override void Apply(float t)
        {
            // RunX keeps y and z from the scale read at Begin. For example, from (2, 3, 1) with
            // scaleX 4 the target is (4, 3, 1).
            var to = _isXOnly ? new Vector3(_to, _from.y, _from.z) : new Vector3(_to, _to, _to);
            transform.localScale = Vector3.Lerp(_from, to, t);
        }
    }

    /// <summary>
    /// Changes the alpha of every graphic of the object and its children.
    /// </summary>
    public abstract class FadeTween : TweenBase
    {
        private Graphic[] _graphics;
        protected abstract float From { get; }
        protected abstract float To { get; }

        protected override void Begin()
        {
            // Includes inactive children but is collected only once, at Begin, so graphics added
            // later are not faded.
            _graphics = GetComponentsInChildren<Graphic>(true);
        }

        protected override void Apply(float t)
        {
            // Every graphic gets the same alpha, replacing the alpha it had before, while its rgb
            // stays the same.
            _graphics.ForEach(a => a.color = a.color.SetA(Mathf.Lerp(From, To, t)));
        }
    }

    /// <summary>
    /// Activates the object and fades it in from transparent.
    /// </summary>
    public class FadeInTween : FadeTween
    {
        protected override float From => 0;
        protected override float To => 1;

        public static FadeInTween Run(GameObject gameObject, float duration)
        {
            gameObject.SetActive(true);
            // Sets alpha to 0 at once, so nothing shows at full opacity during the delay before
            // the first Apply.
            gameObject.GetComponentsInChildren<Graphic>(true).ForEach(a => a.color = a.color.SetA(0));
            return Create<FadeInTween>(gameObject, duration);
        }
    }

    /// <summary>
    /// Fades every graphic from 1 to 0; the object stays active afterwards.
    /// </summary>
    public class FadeOutTween : FadeTween
    {
        protected override float From => 1;
        protected override float To => 0;

        public static FadeOutTween Run(GameObject gameObject, float duration)
        {
            return Create<FadeOutTween>(gameObject, duration);
        }
    }
}
