/*
 * Between-rounds screen whose Mode, set by LevelView, decides its buttons and back behavior.
 * GamePlaying comes from New, while GameWin and GameLost come from the level's outcome. OnShow
 * sets button visibility and two-line labels, then shows either the rate panel or the other-app
 * panel. Every exit either restarts the current level and returns to LevelView, selects the next
 * level and opens the map, or simply returns to the running level.
 */
using System;
using Assets.Scripts.Managers;
using Assets.Scripts.Views;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Utils.GameEvents;
using Assets.Scripts.Utils.Views;

namespace Assets.Scripts.Views
{
    public class NewGameView : ViewBase
    {
        public enum NewGameViewMode
        { 
			GamePlaying, 
			GameWin,
		   	GameLost
		}

        public NewGameViewMode Mode { get; set; }

        public LevelsMapView LevelsMapView;
		public LevelView LevelView;
        public OtherAppsManager OtherAppsManager;

        public NewGameLayout[] Layouts;
        public NewGameLayout Layout { get; private set; }

        public void Awake()
        {
            this.Subscribe(MetagameEvents.RemoveAdsPurchased, OnRemoveAdsPurchased);
            Layout = SelectLayout(Layouts);
        }

		protected override void OnShow()
        {
			// A win offers replay and next level, while other modes offer try again. The
			// remove-ads button shows only while ads are active.
			Layout.TryAgainButton.SetActive(Mode != NewGameViewMode.GameWin);
			Layout.ReplayLevelButton.SetActive(Mode == NewGameViewMode.GameWin);
            Layout.NextLevelButton.SetActive(Mode == NewGameViewMode.GameWin);
            Layout.RemoveAdsButton.SetActive(!GameState.IsAdsRemoved);
            SetText(Layout.TryAgainButton, Loc.TryAgain);
            SetText(Layout.ReplayLevelButton, Loc.ReplayLevel);
            SetText(Layout.NextLevelButton, Loc.NextLevel);
            SetText(Layout.RemoveAdsButton, Loc.RemoveAds);
            ShowRateOrOtherAppPanel();
		}

        private void ShowRateOrOtherAppPanel()
        {
            Layout.RatePanel.Hide();
            Layout.OtherAppPanel.Hide();

            // The rate panel appears only on a win once OtherAppsManager reports its cycle passed,
            // and a new cycle is started then. Every other case shows the other-app panel, which
            // stays hidden when there are no items.
            if (Mode == NewGameViewMode.GameWin && OtherAppsManager.CycleIsPassed)
            {
                OtherAppsManager.StartNewCycle();
                Layout.RatePanel.Show();
            }
            else
            {
                Layout.OtherAppPanel.Show();
            }
        }

        private void SetText(GameObject button, string text)
        {
            // Splits the label at its first space onto two lines, so "Try again now" becomes
            // "Try", then a newline, then "again now". Text without a space is unchanged.
            var spaceIndex = text.IndexOf(' ');
            if (spaceIndex >= 0)
            {
                text = text.Substring(0,spaceIndex) + Environment.NewLine + text.Substring(spaceIndex + 1);
            }
            // Writes to the first Text found under the button.
            button.GetComponentInChildren<Text>().text = text;
        }

        public void OnRemoveAds()
        {
            MetagameEvents.TryRemoveAds.Publish();
        }

		private void RestartCurrentLevel()
		{
            MetagameEvents.RestartCurrentLevel.Publish();
            SwitchTo(LevelView);
		}

		public void OnBack()
        {
            // Back resumes a running game, advances after a win and retries after a loss.
            switch (Mode)
            {
                case NewGameViewMode.GamePlaying:
                    SwitchTo(LevelView);
                    break;
                case NewGameViewMode.GameWin:
                    SelectNextLevelAndGoToMap();
                    break;
                case NewGameViewMode.GameLost:
                    RestartCurrentLevel();
                    break;
                default:
                    throw new Exception("Not supported mode: " + Mode);
            }
		}

	    public override void OnBackKey()
        {
			OnBack();
        }
	
        public void OnTryAgain()
        {
            RestartCurrentLevel();
        }

        public void OnReplayLevel()
        {
            RestartCurrentLevel();
        }

        public void OnNextLevel()
        {
			SelectNextLevelAndGoToMap();
        }

        private void SelectNextLevelAndGoToMap()
        {
			GameState.SelectNextLevel();
            SwitchTo(LevelsMapView);
        }

        private void OnRemoveAdsPurchased()
        {
            // Only the visible screen needs a live update, because OnShow recomputes this button
            // every time.
            if (IsActive)
            {
                Layout.RemoveAdsButton.SetActive(false);
            }
        }
	}
}
