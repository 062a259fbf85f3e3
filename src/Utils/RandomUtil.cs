using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets.Scripts.Utils
{
    /// <summary>
    /// Draws from UnityEngine.Random, so one seed repeats a whole game.
    /// </summary>
    public static class RandomUtil
    {
        public static T Next<T>(T first, T second)
        {
            return Random.Range(0, 2) == 0 ? first : second;
        }

        public static T NextItem<T>(params T[] items)
        {
            return items[Random.Range(0, items.Length)];
        }

        /// <summary>
        /// Between range.x and range.y.
        /// </summary>
        public static float Range(Vector2 range)
        {
            return Random.Range(range.x, range.y);
        }

        /// <summary>
        /// Up to amount items in random order, each at most once.
        /// </summary>
        public static List<T> Take<T>(List<T> items, int amount)
        {
            var shuffled = items.ToList();
            shuffled.Shuffle();
            return shuffled.Take(amount).ToList();
        }

        public static Vector2 NextInside(Rect rect)
        {
            return new Vector2(Random.Range(rect.xMin, rect.xMax), Random.Range(rect.yMin, rect.yMax));
        }

        public static Vector2 NextDirection()
        {
            return new Vector2(1, 0).Rotate(Random.Range(0f, 360f));
        }
    }
}
