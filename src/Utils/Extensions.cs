/*
 * Small extension helpers used by the game and the tween code. They run delayed and repeating
 * actions as coroutines, iterate and shuffle collections in place, and replace one part of a
 * transform's position, scale or rotation while keeping the rest. They also set RectTransform
 * anchoring and world bounds, set a color's alpha, and rotate and measure 2D vectors.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Utils
{
    public static class MonoBehaviourExtensions
    {
        /// <summary>
        /// Runs the action after the delay as a coroutine of this behaviour, so it stops with it.
        /// </summary>
        public static Coroutine Invoke(this MonoBehaviour monoBehaviour, Action action, float delay)
        {
            // A rate of -1 means the loop in InvokeCoroutine never runs, so the action fires once.
            return monoBehaviour.StartCoroutine(InvokeCoroutine(action, delay, -1));
        }

        public static Coroutine InvokeRepeating(this MonoBehaviour monoBehaviour, Action action, float delay, float rate)
        {
            return monoBehaviour.StartCoroutine(InvokeCoroutine(action, delay, rate));
        }

        private static IEnumerator InvokeCoroutine(Action action, float delay, float rate)
        {
            yield return new WaitForSeconds(delay);
            action();
            // Any rate of zero or more repeats until the coroutine or its behaviour stops. A rate
            // of 0 still yields between calls.
            while (rate >= 0)
            {
                yield return new WaitForSeconds(rate);
                action();
            }
        }
    }

    public static class CollectionExtensions
    {
        /// <summary>
        /// Runs at once over any sequence, including the arrays that FadeTween passes.
        /// </summary>
        public static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
        {
            foreach (var item in items)
            {
                action(item);
            }
        }

        public static void Shuffle<T>(this List<T> list)
        {
            // Fisher–Yates shuffle that walks from the last index down to 1. For 3 items, i takes
            // the values 2 and then 1.
            for (var i = list.Count - 1; i > 0; i--)
            {
                // The int overload of Range excludes its max, so i + 1 lets j equal i and an
                // element can stay in place.
                var j = UnityEngine.Random.Range(0, i + 1);
                var item = list[i];
                list[i] = list[j];
                list[j] = item;
            }
        }
    }

    public static class TransformExtensions
    {
        public static void SetLocalXY(this Transform transform, float x, float y)
        {
            transform.localPosition = new Vector3(x, y, transform.localPosition.z);
        }

        public static void SetLocalXY(this Transform transform, Vector2 xy)
        {
            transform.SetLocalXY(xy.x, xy.y);
        }

        public static void SetLocalY(this Transform transform, float y)
        {
            var position = transform.localPosition;
            transform.localPosition = new Vector3(position.x, y, position.z);
        }

        public static void SetLocalZ(this Transform transform, float z)
        {
            var position = transform.localPosition;
            transform.localPosition = new Vector3(position.x, position.y, z);
        }

        public static void SetZ(this Transform transform, float z)
        {
            var position = transform.position;
            transform.position = new Vector3(position.x, position.y, z);
        }

        public static void SetScale(this Transform transform, float scale)
        {
            transform.localScale = new Vector3(scale, scale, scale);
        }

        public static void SetScaleX(this Transform transform, float x)
        {
            var scale = transform.localScale;
            transform.localScale = new Vector3(x, scale.y, scale.z);
        }

        /// <summary>
        /// Degrees around z.
        /// </summary>
        public static void SetRotation(this Transform transform, float angle)
        {
            // Replaces the whole local rotation, clearing any x or y rotation.
            transform.localRotation = Quaternion.Euler(0, 0, angle);
        }

        public static void SetPosX(this RectTransform rectTransform, float x)
        {
            // anchoredPosition is measured from the anchors, not from the parent's origin.
            rectTransform.anchoredPosition = new Vector2(x, rectTransform.anchoredPosition.y);
        }

        public static void SetPosY(this RectTransform rectTransform, float y)
        {
            rectTransform.anchoredPosition = new Vector2(rectTransform.anchoredPosition.x, y);
        }

        /// <summary>
        /// Stretches the rect over its parent, inset on each side by a fraction of the parent, e.g.
        /// top 0.95 leaves the bottom 5%.
        /// </summary>
        public static void SetAnchorOffset(this RectTransform rectTransform, float left, float top, float right, float bottom)
        {
            rectTransform.anchorMin = new Vector2(left, bottom);
            rectTransform.anchorMax = new Vector2(1 - right, 1 - top);
            // A zero sizeDelta and anchoredPosition put the edges exactly on the anchors.
            rectTransform.sizeDelta = Vector2.zero;
            rectTransform.anchoredPosition = Vector2.zero;
        }

        public static Rect GetWorldRect(this RectTransform rectTransform)
        {
            var corners = new Vector3[4];
            rectTransform.GetWorldCorners(corners);
            // GetWorldCorners fills bottom-left, top-left, top-right, bottom-right, so corners 0
            // and 2 are opposite. The z value is dropped when they convert to Vector2.
            return new Rect(corners[0], corners[2] - corners[0]);
        }
    }

    public static class ColorExtensions
    {
        public static Color SetA(this Color color, float alpha)
        {
            // Color is a struct, so this returns a changed copy that the caller must assign back,
            // as FadeTween does.
            return new Color(color.r, color.g, color.b, alpha);
        }
    }

    public static class VectorExtensions
    {
        /// <summary>
        /// Counterclockwise, in degrees.
        /// </summary>
        public static Vector2 Rotate(this Vector2 vector, float degrees)
        {
            var radians = degrees * Mathf.Deg2Rad;
            var sin = (float)Math.Sin(radians);
            var cos = (float)Math.Cos(radians);
            // Uses the standard 2D rotation matrix; for example, (1, 0) rotated by 90 gives about
            // (0, 1).
            return new Vector2(vector.x * cos - vector.y * sin, vector.x * sin + vector.y * cos);
        }

        /// <summary>
        /// Degrees from the x axis, counterclockwise.
        /// </summary>
        public static float Angle(this Vector2 vector)
        {
            // Atan2 gives results from -180 to 180; for example, (0, -1) gives -90 and (-1, 0)
            // gives 180.
            return (float)Math.Atan2(vector.y, vector.x) * Mathf.Rad2Deg;
        }
    }
}
