/*
 * Flaps a butterfly's wings by tweening both wings' horizontal scale to FlipScale and back, in
 * bursts of one or two flips separated by random pauses from DelayBetweenFlipRange. The loop
 * restarts from a clean state each time the object is enabled.
 */
using System.Collections;
using Assets.Scripts.Utils;
using TweenPeaks.Tweens;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Assets.Scripts.Butterflies
{
    public class FlipBehaviour : MonoBehaviour
    {
        public Butterfly Butterfly;

        public void OnEnable()
        {
            // Disabling stops coroutines but can leave wings mid-flip, so enabling resets them
            // before starting a fresh loop.
            StopAllCoroutines();
            ResetScales();
            StartCoroutine(FlippingCoroutine());
        }

        private IEnumerator FlippingCoroutine()
        {
            // A random first wait of up to the shortest pause keeps butterflies from flapping in
            // step.
            yield return new WaitForSeconds(Random.Range(0f, Static.GameParameters.DelayBetweenFlipRange.x));

            while (true)
            {
                var flipAmount = RandomUtil.NextItem(1, 2);
                for (var i = 0; i < flipAmount; i++)
                {
                    yield return StartCoroutine(FlipCoroutine());
                }

                yield return new WaitForSeconds(RandomUtil.Range(Static.GameParameters.DelayBetweenFlipRange));
            }
        }

        private IEnumerator FlipCoroutine()
        {
            ResetScales();
            ScaleTween.RunX(Butterfly.LeftWing.gameObject, Static.GameParameters.FlipScale, Static.GameParameters.FlipDiration / 2f);
            // Both wings share one duration, so waiting on the right wing's tween covers the left
            // as well; each half of a flip takes FlipDiration / 2.
            yield return ScaleTween.RunX(Butterfly.RightWing.gameObject, Static.GameParameters.FlipScale, Static.GameParameters.FlipDiration / 2f).WaitForFinish();

            ScaleTween.RunX(Butterfly.LeftWing.gameObject, 1, Static.GameParameters.FlipDiration / 2f);
            yield return ScaleTween.RunX(Butterfly.RightWing.gameObject, 1, Static.GameParameters.FlipDiration / 2f).WaitForFinish();
        }

        private void ResetScales()
        {
            // Running tweens are broken first, otherwise they would keep overwriting the scale set
            // just after.
            TweenBase.BreakAll(Butterfly.LeftWing.gameObject);
            TweenBase.BreakAll(Butterfly.RightWing.gameObject);
            Butterfly.LeftWing.SetScaleX(1);
            Butterfly.RightWing.SetScaleX(1);
        }
    }
}
