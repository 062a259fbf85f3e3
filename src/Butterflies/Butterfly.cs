/*
 * Sets up one butterfly for one of three contexts and animates its overall scale. Menu butterflies
 * get a random position and size and reuse a FlyingInRectBehaviour already on the object. Level
 * and combo butterflies get a new FlyingInRectBehaviour added and pointed back at this butterfly,
 * plus a scale coroutine. The wing references are what FlipBehaviour animates.
 */
using System.Collections;
using Assets.Scripts.Data;
using Assets.Scripts.Utils;
using TweenPeaks.Tweens;
using UnityEngine;

namespace Assets.Scripts.Butterflies
{
    public class Butterfly : MonoBehaviour
    {
        public Transform RotationRoot;
        public RectTransform LeftWing;
        public RectTransform RightWing;

        private GameParameters GameParameters => Static.GameParameters;

        public void InitializeForMenu(Rect border)
        {
            SelectRandomPosition(border);
            SelectRandomSize();
            GetComponent<FlyingInRectBehaviour>().InitalizeBorder(border);
        }

        public void InitializeForLevel(Rect border, Vector2 position)
        {
            // Begins at the small end of LevelScaleRange; FlyUpAndDown then grows it to the large
            // end and back, each leg taking AppearDuration.
            transform.SetScale(GameParameters.LevelScaleRange.x);
            transform.position = position;

            var flyingBehaviour = gameObject.AddComponent<FlyingInRectBehaviour>();
            flyingBehaviour.Butterfly = this;
            flyingBehaviour.InitalizeBorder(border);

            StartCoroutine(FlyUpAndDown());
        }

        public void InitializeForLevelCombo(Rect border, Vector2 position)
        {
            // Combo butterflies start at the large end of LevelScaleRange, head toward the centre,
            // are hidden once they fly away, and shrink to the small end only after
            // ComboButterflyFlyDownDelay.
            transform.SetScale(GameParameters.LevelScaleRange.y);
            transform.position = position;

            var flyingBehaviour = gameObject.AddComponent<FlyingInRectBehaviour>();
            flyingBehaviour.Butterfly = this;
            flyingBehaviour.IsHideWhenFliedAway = true;
            flyingBehaviour.InitalizeBorder(border);
            flyingBehaviour.MoveTowardsCenter();

            StartCoroutine(FlyDownAfterDelay());
        }

        /// <summary>
        /// Keeps a 10% margin from each edge: a border 200 wide starting at x 0 gives x between 20
        /// and 180.
        /// </summary>
        private void SelectRandomPosition(Rect border)
        {
            var margin1 = border.width * 0.1f;
            var margin2 = border.height * 0.1f;
            transform.position = new Vector2(Random.Range(border.xMin + margin1, border.xMax - margin1),
                Random.Range(border.yMin + margin2, border.yMax - margin2));
        }

        private void SelectRandomSize()
        {
            transform.SetScale(Random.Range(GameParameters.SizeScaleRange.x, GameParameters.SizeScaleRange.y));
        }

        private IEnumerator FlyUpAndDown()
        {
            yield return ScaleTween.Run(gameObject, GameParameters.LevelScaleRange.y, GameParameters.AppearDuration).WaitForFinish();
            yield return ScaleTween.Run(gameObject, GameParameters.LevelScaleRange.x, GameParameters.AppearDuration).WaitForFinish();
        }

        private IEnumerator FlyDownAfterDelay()
        {
            yield return new WaitForSeconds(GameParameters.ComboButterflyFlyDownDelay);
            // Not yielded on, so the coroutine ends while the shrink keeps running.
            ScaleTween.Run(gameObject, GameParameters.LevelScaleRange.x, GameParameters.AppearDuration);
        }
    }
}
