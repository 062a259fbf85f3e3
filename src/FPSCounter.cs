/*
 * Displays frames per second, smoothing the unscaled frame time with an exponential moving
 * average.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts
{
    public class FPSCounter : MonoBehaviour
    {
        private float _delta = 0.0f;

        // Injections
        public Text FPSText;

        public void Update()
        {
            // From 0.020, a 0.030 frame moves _delta to 0.021, so one slow frame shifts it by only
            // a tenth. The first frames read high because _delta starts at zero.
            _delta += (Time.unscaledDeltaTime - _delta)* 0.1f;
            var fps = 1.0f / _delta;
            FPSText.text = string.Format("{0:0.} fps", fps);
        }
    }
}
