/*
 * Holds the UI references for the level screen and resets them to a starting state. Buttons are
 * turned on, result and unlocked-flower panels off, free or premium elements are chosen by the
 * premium flag, and the unlocked-flower panel is placed for the banner state.
 */
using Assets.Scripts.Data;
using Assets.Scripts.Utils;
using TweenPeaks;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Views
{
    public class LevelLayout : LayoutBase
    {
        public GameObject Buttons;
        public GameObject NewButton;
        public RectTransform WonState;
        public GameObject LostState;
        public GameObject[] FreeState;
        public GameObject[] PremiumState;

        [Header("SFX Buttons")]
        public GameObject SFXFromOnToOffButton;
        public GameObject SFXFromOffToOnButton;

        [Header("Unlocked Flower")]
        public RectTransform UnlockedFlowerRoot;
        public Image UnlockedFlowerImage;
        public Text FlowerUnlockedText;

        [Header("Tutorial")]
        public GameObject TutorialRoot;
        public GameObject InputLocker;
        public Text TutorialLabel;
        public Text TipText;

        public GameObject FinishState;
        
        public void Reset(LevelView.LevelViewMode mode, bool isPremium, BannerState bannerState)
        {
            Buttons.SetActive(true);
            // The new button only appears in Level mode; any other LevelViewMode hides it.
            NewButton.SetActive(mode == LevelView.LevelViewMode.Level);
            FreeState.ForEach(a => a.SetActive(!isPremium));
            PremiumState.ForEach(a => a.SetActive(isPremium));
            WonState.gameObject.SetActive(false);
            LostState.SetActive(false);
            UnlockedFlowerRoot.gameObject.SetActive(false);

            // The position is set while the panel is hidden, so it is already in place when shown
            // later.
            UnlockedFlowerRoot.SetPosY(Static.ScreenParameters.UnlockedFlowerY.Get(bannerState));
        }
    }
}
