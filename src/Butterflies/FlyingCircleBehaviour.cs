/*
 * Moves a map butterfly round a circle centred on a given transform, rotated to its angle plus
 * 180. InitializeRandom picks a random start angle, speed and radius; Update then advances the
 * angle each frame and recomputes position and rotation.
 */
using Assets.Scripts.Utils;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Assets.Scripts.Butterflies
{
    public class FlyingCircleBehaviour : MonoBehaviour
    {
        private float _angle;
        private RectTransform _centerTransform;
        public float AngleSpeed { get; private set; }
        public float Radius { get; private set; }

        public void InitializeRandom(Transform centerTransform)
        {
            _angle = Random.Range(0f, 360f);
            AngleSpeed = RandomUtil.Range(Static.GameParameters.AngleSpeedRange);
            _centerTransform = centerTransform as RectTransform;
            // Radius is 85% to 100% of half the centre's world width: width 400 gives 170 to 200.
            // The centre must be a RectTransform for this to work.
            Radius = Random.Range(0.85f, 1f) * _centerTransform.GetWorldRect().width / 2f;
            UpdatePositionAndRotation();
        }

        public void Update()
        {
            // The step scales with deltaTime, so the orbit speed does not depend on frame rate.
            _angle += AngleSpeed * Time.deltaTime;
            UpdatePositionAndRotation();
        }

        private void UpdatePositionAndRotation()
        {
            var direction = new Vector2(1, 0).Rotate(_angle).normalized;
            transform.position = _centerTransform.position + (Vector3)direction * Radius;
            transform.SetRotation(_angle + 180f);
        }
    }
}
