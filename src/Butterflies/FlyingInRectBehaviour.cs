/*
 * Moves a UI butterfly each frame along a direction at a speed. Whenever its world rect pokes
 * outside a border rectangle, it is steered back toward the border's centre, and at random
 * intervals it picks a fresh random direction and speed. Direction changes are eased by a value
 * tween that also turns the butterfly's rotation root, and new direction requests are dropped
 * while a tween is running. Until InitalizeBorder is called, the border is a default empty Rect.
 */
using System;
using System.Linq.Expressions;
using Assets.Scripts.Utils;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Assets.Scripts.Butterflies
{
    public class FlyingInRectBehaviour : MonoBehaviour
    {
        private RectTransform _rectTransform;
        private Rect _rectBorder;
        private float _speed;
        private Vector2 _direction;
        private float _nextChangeVelocityTime;
        /// <summary>
        /// Recorded in Awake; Update subtracts it from Time.time to decide whether the hide rule
        /// may apply yet.
        /// </summary>
        private float _appearTime;
        private TweenPeaks.Tweens.ValueTween _valueTween;

        // Injections
        public Butterfly Butterfly;

        public bool IsHideWhenFliedAway { get; set; }

        public void Awake()
        {
            _rectTransform = transform as RectTransform;
            _appearTime = Time.time;
        }

        public void InitalizeBorder(Rect rectBorder)
        {
            _rectBorder = rectBorder;
        }

        public void Update()
        {
            // _speed and _nextChangeVelocityTime both start at 0, so the first frame does not move
            // the butterfly but does trigger ChangeVelocity.
            gameObject.transform.localPosition += _speed*(Vector3) _direction*Time.deltaTime;

            var rectButterfly = _rectTransform.GetWorldRect();
            var isFlyAway = rectButterfly.xMin < _rectBorder.xMin || rectButterfly.xMax > _rectBorder.xMax ||
                            rectButterfly.yMin < _rectBorder.yMin || rectButterfly.yMax > _rectBorder.yMax;
            if (isFlyAway)
            {
                MoveTowardsCenter();
            }

            if (IsChangeVelocityTime())
            {
                ChangeVelocity();
            }

            var lifetime = Time.time - _appearTime;
            // Hiding needs all three conditions, so a butterfly that is outside the border within
            // its first ComboButterflyMinimumLifetime seconds keeps turning back instead of being
            // deactivated.
            if (isFlyAway && IsHideWhenFliedAway && lifetime > Static.GameParameters.ComboButterflyMinimumLifetime)
            {
                gameObject.SetActive(false);
            }
        }

        public void MoveTowardsCenter()
        {
            
            // Subtracts the world position from the border centre; normalizing gives a unit
            // vector, so only _speed sets how fast it travels.
            var directionToCenter = (_rectBorder.center - (Vector2) transform.position).normalized;
            SetDirection(directionToCenter);
        }

        private void SetDirection(Vector2 newDirection)
        {
            // A running turn is never interrupted, so the per-frame MoveTowardsCenter calls made
            // while outside are ignored until the current tween ends.
            if (_valueTween != null && _valueTween.IsRunning())
            {
                return;
            }

            var oldDirection = _direction;
            _valueTween = TweenPeaks.Tweens.ValueTween.Run(Butterfly.RotationRoot.gameObject, 0, 1, 1,
                t =>
                {
                    // Lerping from (1,0) to (0,1) gives (0.5,0.5) at t = 0.5, a vector shorter
                    // than 1, so the butterfly briefly slows mid-turn.
                    _direction = Vector2.Lerp(oldDirection, newDirection, t);
                    Butterfly.RotationRoot.SetRotation(_direction.Angle() - 90);
                });
        }

        private void SelectNextRandomSpeed()
        {
            _speed = Random.Range(Static.GameParameters.SpeedRange.x, Static.GameParameters.SpeedRange.y);
        }

        private void SelectNewRandomDirection()
        {
            SetDirection(RandomUtil.NextDirection());
        }

        private bool IsChangeVelocityTime()
        {
            return Time.time >= _nextChangeVelocityTime;
        }

        private void ChangeVelocity()
        {
            SelectNewRandomDirection();
            SelectNextRandomSpeed();
            // The next change time is now plus a random period drawn from SpeedChangePeriodRange.
            _nextChangeVelocityTime = Time.time + RandomUtil.Range(Static.GameParameters.SpeedChangePeriodRange);
        }
    }
}
