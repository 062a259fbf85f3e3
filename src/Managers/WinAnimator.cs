/*
 * Plays the end-of-level animation on the remainder cards. Each card starts its numbered end
 * animation and tweens to a random point, and is deactivated when its tween ends. Cards launch
 * MoveDelay seconds apart. The coroutine then waits one more MoveTime so the last tween can finish
 * before the caller resumes.
 */
using TweenPeaks;
using TweenPeaks.Tweens;
using System.Collections;
using Assets.Scripts.Utils;
using UnityEngine;

namespace Assets.Scripts.Managers
{
    public class WinAnimator : ManagerBase
    {
        public float MoveTime = 0.5f;
        public float MoveDelay = 0.1f;

        public float MinTargetX = -5.5f;
        public float MaxTargetX = 5.5f;

        public float MinTargetY = 7.5f;
        public float MaxTargetY = -20f;

        public float TargetXParts = 30f;

        public float TargetZ = 30f;

        public void RunWinAnimationDebug(int numberOfAnimation)
        {
            StartCoroutine(WinAnimationCoroutine(numberOfAnimation));
        }

        public IEnumerator RunRandomWinAnimation()
        {
            // The integer Range excludes its maximum, so the animation number is 1 to 5.
            var randomNumber = Random.Range(1, 6);
            yield return WinAnimationCoroutine(randomNumber);
        }
        
        private IEnumerator WinAnimationCoroutine(int numberOfAnimation)
        {
            // Every remainder card is first set to TargetZ.
            LevelState.RemainderCards.ForEach(a=>a.transform.SetZ(TargetZ));

            foreach (Card card in LevelState.RemainderCards)
            {
                // Each card is moved 0.1 off TargetZ as it launches, separating it in depth from
                // cards still waiting, and it keeps that depth through the tween.
                card.transform.SetZ(TargetZ - 0.1f);
                card.OnAnimationStart();
                card.PlayEndAnimation(numberOfAnimation);

                var targetX = Random.Range(MinTargetX, MaxTargetX);
                var targetY = Random.Range(MinTargetY, MaxTargetY);
                MoveToTween.Run(card.gameObject, new Vector3(targetX, targetY, TargetZ - 0.1f), MoveTime).OnFinish(() =>
                {
                    card.OnAnimationFinish();
                    card.gameObject.SetActive(false);
                });

                yield return new WaitForSeconds(MoveDelay);
            }

            yield return new WaitForSeconds(MoveTime);
        }
    }
}
