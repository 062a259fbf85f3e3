/*
 * A clickable card view whose open flag, animator triggers and tweened moves drive its flip,
 * reveal, close and undo animations. Each animated method starts with OnAnimationStart, which
 * swaps the static mesh for the skinned one and locks input. It ends in OnAnimationFinish, either
 * after a configured delay or when its move tween finishes, and most move tweens then publish a
 * metagame event so other code can continue. Clicks are forwarded as CardClicked only while input
 * is not locked, and Parents must be assigned before IsTop is read.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Data;
using Assets.Scripts.Utils;
using TweenPeaks.Tweens;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Assets.Scripts
{
    public class Card : MonoBehaviour, IPointerClickHandler
    {
        /// <summary>
        /// True between OnAnimationStart and OnAnimationFinish; OnPointerClick drops clicks while
        /// it is set.
        /// </summary>
        private bool _isInputLocked;

        // Injections
        public Animator Animator;
        public SkinnedMeshRenderer SkinnedMesh;
        public MeshFilter FilterMesh;

        public LevelCard LevelCard { get; set; }
        public int Id { get; set; }
        public CardPlace Place { get; set; }
        public List<Card> Children { get; set; }
        public List<Card> Parents { get; set; }
        public bool IsOpened { get; set; }
        public bool IsClosed { get { return !IsOpened; } }
        /// <summary>
        /// Throws if Parents has not been assigned yet.
        /// </summary>
        public bool IsTop { get { return Parents.Count == 0; } }
        public int DepthLevel { get; set; }
        public CardInfo CardInfo { get; private set; }

        /// <summary>
        /// The swap to the skinned mesh is undone by OnAnimationFinish, so the two must run in
        /// pairs or the card stays unclickable.
        /// </summary>
        public void OnAnimationStart()
        {
            FilterMesh.gameObject.SetActive(false);
            SkinnedMesh.gameObject.SetActive(true);
            _isInputLocked = true;
        }

        public void OnAnimationFinish()
        {
            FilterMesh.gameObject.SetActive(true);
            SkinnedMesh.gameObject.SetActive(false);
            _isInputLocked = false;
        }

        /// <summary>
        /// Sets the flag and fires the instant trigger without locking input or swapping meshes.
        /// </summary>
        public void CloseNow()
        {
            IsOpened = false;
            Animator.SetTrigger("CloseNow");
        }

        public void OpenNow()
        {
            IsOpened = true;
            Animator.SetTrigger("OpenNow");
        }

        public void PlayFlipAnimation()
        {
            OnAnimationStart();
            Animator.SetTrigger("Flip");
            // Finishing is scheduled by time, so input unlocks after CardFlipAnimationTime
            // whatever the Flip clip's actual length is.
            this.Invoke(() => OnAnimationFinish(), Static.GameParameters.CardFlipAnimationTime);
        }

        public void PlayMoveFromFieldToBaseAnimation(float z)
        {
            OnAnimationStart();
            Animator.SetTrigger("Flip");

            // SetLocal makes the target a local position, so the card ends at its parent's origin,
            // offset only in depth by z.
            var tween = MoveToTween.Run(gameObject, new Vector3(0, 0, z), Static.GameParameters.CardMoveAnimationTime);
            tween.SetLocal(true);

            tween.OnFinish(() =>
            {
                OnAnimationFinish();
                MetagameEvents.CardMovedFromFieldToBaseAnimationFinished.Publish();
            });
        }
        /// <summary>
        /// Runs as a coroutine: input locks at once, but the flip and move wait for delay, and
        /// nothing happens unless the caller starts it with StartCoroutine.
        /// </summary>
        public IEnumerator PlayUndoFromBaseToFieldAnimation(Vector3 targetPosition, float delay)
        {
            OnAnimationStart();
            yield return new WaitForSeconds(delay);

            Animator.SetTrigger("Flip");
            var tween = MoveToTween.Run(gameObject, targetPosition, Static.GameParameters.CardMoveAnimationTime);
            tween.SetLocal(true);

            tween.OnFinish(() =>
            {
                OnAnimationFinish();
                MetagameEvents.UndoAnimationFinished.Publish();
            });
        }

        /// <summary>
        /// IsOpened turns false before the animation plays, so code that reads it sees the final
        /// state immediately.
        /// </summary>
        public void PlayCloseAnimation()
        {
            IsOpened = false;
            OnAnimationStart();
            Animator.SetTrigger("CloseAnimated");
            this.Invoke(() => OnAnimationFinish(), Static.GameParameters.CardOpenAnimationTime);
        }

        public void PlayRevealFromRemainderAnimation(float zPositionOnBase)
        {
            IsOpened = true;
            OnAnimationStart();
            Animator.SetTrigger("OpenAnimatedLR");

            var tween = MoveToTween.Run(gameObject, new Vector3(0, 0, zPositionOnBase), Static.GameParameters.CardMoveAnimationTime);
            tween.SetLocal(true);

            tween.OnFinish(() =>
            {
                OnAnimationFinish();
                MetagameEvents.CardMovedFromRemainderToBaseAnimationFinished.Publish();
            });
        }

        public void PlayUndoToRemainderAnimation()
        {
            IsOpened = false;
            OnAnimationStart();
            Animator.SetTrigger("CloseAnimated");

            var tween = MoveToTween.Run(gameObject, Vector3.zero, Static.GameParameters.CardMoveAnimationTime);
            tween.SetLocal(true);
            // Unlike the other moves, this one publishes no event when it finishes.
            tween.OnFinish(OnAnimationFinish);
        }

        public void PlayOpenTopCardAnimation()
        {
            IsOpened = true;
            OnAnimationStart();
            Animator.SetTrigger("OpenAnimatedLR");
            this.Invoke(() => OnAnimationFinish(), Static.GameParameters.CardOpenAnimationTime);
        }

        /// <summary>
        /// The trigger name is built by appending the number, e.g. 3 fires "End3".
        /// </summary>
        public void PlayEndAnimation(int number)
        {
            Animator.SetTrigger("End" + number);
        }

        public void ApplyCardInfo(CardInfo cardInfo)
        {
            CardInfo = cardInfo;
            // Both renderers get the same mesh, so swapping between them during animations keeps
            // the same card face.
            FilterMesh.sharedMesh = cardInfo.Mesh;
            SkinnedMesh.sharedMesh = cardInfo.Mesh;
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (_isInputLocked)
            {
                return;
            }
            MetagameEvents.CardClicked.Publish(this);
        }
    }
}
