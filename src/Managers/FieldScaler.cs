/*
 * Stretches the background so it fills screens wider than its original aspect ratio, which is
 * taken from the background's scale at Awake.
 */
using UnityEngine;

namespace Assets.Scripts.Managers
{
    public class FieldScaler : MonoBehaviour
    {
        private float _defaultWidth;
        private float _defaultHeight;

        public Transform Background;
        public Camera Camera;

        public void Awake()
        {
            _defaultWidth = Background.localScale.x;
            _defaultHeight = Background.localScale.y;
            UpdateBackgroundSize();
        }

        public void UpdateBackgroundSize()
        {
            var screenRatio = Screen.width * 1f / Screen.height;
            var requiredRatio = _defaultWidth / _defaultHeight;

            // Screens that are narrower or equal leave the scale untouched. E.g. a 9×16 default
            // (ratio 0.5625) on a 1440×1920 screen (0.75) with orthographic size 5 gives a width
            // of 10 × 0.75 = 7.5 and a height of 7.5 / 0.5625 ≈ 13.33.
            if (screenRatio > requiredRatio)
            {
                var width = Camera.orthographicSize * 2f * screenRatio;
                var height = width / requiredRatio;
                Background.localScale = new Vector3(width, height, 1);
            }
        }
    }
}
