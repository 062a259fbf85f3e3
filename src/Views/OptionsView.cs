/*
 * Options screen. On show, it loads both sliders from GameState and hides FieldItems, which are
 * shown again on hide. Each volume change is stored, saved at once and announced with
 * AudioVolumesChanged. Remove-ads and restore only publish request events, and the buttons refresh
 * when a purchase completes.
 */
using Assets.Scripts.Utils.GameEvents;
using Assets.Scripts.Utils.Views;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Views
{
    public class OptionsView : ViewBase
    {
        public MenuView MenuView;
        
        public OptionsLayout[] Layouts;
		public OptionsLayout Layout { get; private set; }

	    public GameObject FieldItems;

        public void Awake()
        {
            this.Subscribe(MetagameEvents.RemoveAdsPurchased, () => UpdateButtonsVisibility());
            Layout = SelectLayout(Layouts);
        }

        protected override void OnShow()
        {
            FieldItems.SetActive(false);
            Layout.MusicVolumeSlider.value = GameState.MusicVolume;
            Layout.SoundsVolumeSlider.value = GameState.SoundsVolume;
            UpdateButtonsVisibility();
        }

        protected override void OnHide()
        {
            FieldItems.SetActive(true);
		}

        private void UpdateButtonsVisibility()
        {
			Layout.RemoveAdsButton.SetActive(!GameState.IsAdsRemoved);
		    // Restore is offered only on iOS, and only while ads are still active.
		    Layout.RestoreButton.SetActive(Platform == TargetPlatform.iOS && !GameState.IsAdsRemoved);
        }

		public void OnMusicVolumeChanged(float volume)
        {
        	// Saving on every change means no separate confirm step is needed to keep the new
        	// volume.
        	GameState.MusicVolume = volume;
            GameState.Save();
            MetagameEvents.AudioVolumesChanged.Publish();
        }

		public void OnSoundsVolumeChanged(float volume)
		{
			GameState.SoundsVolume = volume;
			GameState.Save();
			MetagameEvents.AudioVolumesChanged.Publish();
		}

		public void OnRemoveAds()
        {
            MetagameEvents.TryRemoveAds.Publish();
        }

        public void OnRestore()
        {
            MetagameEvents.TryRestorePurchases.Publish();
        }

		public void OnBack()
        {
            SwitchTo(MenuView);
        }

		public override void OnBackKey()
        {
            OnBack();
        }
	}
}
