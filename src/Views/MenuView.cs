/*
 * Main menu screen, routing to the map, flowers, options and the tutorial. Start goes to the map
 * if the tutorial was already shown, and otherwise opens the tutorial as a first run. Help opens
 * it as help. The layout starts in no-banner form, switches only for a bottom-centre banner, and
 * reverts when the banner is removed. The back key sends the game to the background.
 */
using Assets.Scripts.Managers;
using Assets.Scripts.Tutorial;
using Assets.Scripts.Utils.GameEvents;
using Assets.Scripts.Utils.Views;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Views
{
    public class MenuView : ViewBase
    { 
        public LevelsMapView LevelsMapView;
        public FlowersView FlowersView;
        public OptionsView OptionsView;
	    public LevelView LevelView;
        public TutorialManager TutorialManager;

        public MenuLayout[] Layouts;
        public MenuLayout Layout { get; set; }

        public void Awake()
        {
            // The banner size is ignored. Any alignment other than BottomCenter leaves the layout
            // unchanged.
            this.Subscribe<AATKitBinding.BannerAlignment, Vector2>(MetagameEvents.BannerCreated, (alignment, size) => OnBannerCreated(alignment));
            this.Subscribe(MetagameEvents.BannerRemoved, () => Layout.SwitchToNoBannerLayout());

            Layout = SelectLayout(Layouts);
            Layout.SwitchToNoBannerLayout();
        }

        public void OnStart()
        {
            if (GameState.WasTutorialShown)
            {
                SwitchTo(LevelsMapView);
            }
            else
            {
                SwitchToTutorial(false);
            }
        }
		
        public void GoToLevelsMapView()
        {
            SwitchTo(LevelsMapView);
        }

        public void OnFlowers()
        {
            SwitchTo(FlowersView);
        }

		public void OnOptions()
        {
            SwitchTo(OptionsView);
        }

        public void OnHelp()
        {
            SwitchToTutorial(true);
        }

        private void SwitchToTutorial(bool wasStartedAsHelp)
        {
            // Mode is set before the switch, so LevelView resets in tutorial form. The flag later
            // tells LevelView.OnTutorialOk whether to return to the menu or start the tutorial
            // level.
            LevelView.Mode = LevelView.LevelViewMode.Tutorial;
            TutorialManager.StartTutorial(wasStartedAsHelp);
            SwitchTo(LevelView);
        }

        private void OnBannerCreated(AATKitBinding.BannerAlignment bannerAlignment)
        {
            if (bannerAlignment == AATKitBinding.BannerAlignment.BottomCenter)
            {
                Layout.SwitchToBottomBannerLayout();
            }
        }
	
		public override void OnBackKey()
        {
            AndroidMoveGameToBack();
        }
	}
}
