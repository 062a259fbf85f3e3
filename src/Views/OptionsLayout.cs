/*
 * Holds the options screen's volume sliders and its remove-ads and restore buttons.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Views
{
    public class OptionsLayout : LayoutBase
    {
        public Slider MusicVolumeSlider;
        public Slider SoundsVolumeSlider;
        public GameObject RemoveAdsButton;
        public GameObject RestoreButton;
    }
}
