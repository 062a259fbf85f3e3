/*
 * Runs the in-level screen for both regular levels and the tutorial. Game events keep the
 * remainder-card counter, a one-time undo hint and the in-a-row combo text current, and
 * LevelGenerated resets all of them. Mode must be set before that event arrives, because
 * ResetForNewLevel reads it to choose tutorial or level behavior. Button handlers send the player
 * to the map, menu or NewGameView, and set NewGameView.Mode so that screen knows whether the round
 * is still running, won or lost. Layout is chosen once in Awake, and every later method reaches
 * the scene through it.
 */
using System;
using System.Collections;
using Assets.Scripts.Data;
using Assets.Scripts.Managers;
using Assets.Scripts.Tutorial;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.GameEvents;
using Assets.Scripts.Utils.Views;
using TweenPeaks.Tweens;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Views
{
    public class LevelView : ViewBase
    {
        /// <summary>
        /// Level mode shows the level-number text, the undo hint and combo text. Tutorial mode
        /// suppresses them, shows the tutorial root and always uses the no-banner field offset.
        /// </summary>
        public enum LevelViewMode
        {
            Level,
            Tutorial
        }
		
        public LevelViewMode Mode { get; set; }

        public LevelsMapView LevelsMapView;
        public NewGameView NewGameView;
        public MenuView MenuView;
        public ReviewManager ReviewManager;
        public AdNetworksManager AdNetworksManager;
        public TutorialManager TutorialManager;
        public GameFlowManager GameFlowManager;

        public Text RemainderCardsAmount;
        public GameObject UndoText;
        public Text LevelXText;
        public GameObject NewGamePopupForPremium;
        public GameObject BasePanel;

        public Transform BannerFieldOffset;
		public LevelLayout Layout { get; private set; }
        public LevelLayout[] Layouts;

        /// <summary>
        /// Set once the undo hint has started for the current level, so the hint appears at most
        /// once per level. It is cleared only in ResetForNewLevel.
        /// </summary>
        private bool _wasUndoShown;

        /// <summary>
        /// The combo text appears once the combo reaches InARowThreshold. LifeTime and FadeOutTime
        /// are passed to FadeOutText. The sign of YOffset is chosen per level in ResetForNewLevel.
        /// </summary>
        [Header("InARow Effect")]
        public int InARowThreshold;
        public Text InARowTextComponent;
        public float InARowLifeTime;
        public float InARowFadeOutTime;
        public float InARowYOffset;

        public void Awake()
        {
            // Moves from the remainder and from the field can both make undo possible, so both
            // check the undo hint. Only remainder moves and Undo change the remainder count.
            this.Subscribe(MetagameEvents.CardMovedFromRemainderToBase, UpdateRemainderCardsAmount);
            this.Subscribe(MetagameEvents.CardMovedFromRemainderToBase, ShowUndoBlinkingIfTime);
            this.Subscribe(MetagameEvents.CardMovedFromFieldToBase, ShowUndoBlinkingIfTime);
            this.Subscribe(MetagameEvents.Undo, UpdateRemainderCardsAmount);
            this.Subscribe(MetagameEvents.NoMoreMovesDetected, OnNoMoreMovesDetected);
            this.Subscribe(MetagameEvents.LevelGenerated, ResetForNewLevel);
            this.Subscribe<int>(MetagameEvents.PlayInARowComboUpdated, OnPlayInARowComboUpdated);

            // Every later method dereferences Layout, so they all rely on Awake having run first.
            Layout = SelectLayout(Layouts);
		}
        private void ResetForNewLevel()
        {
            // Cancels an UndoTextLifetimeCoroutine still waiting from the previous level, so it
            // cannot switch UndoText off during the new one.
            StopAllCoroutines();

            _wasUndoShown = false;
            UndoText.SetActive(false);
            // Runs after the flag is cleared, so the hint starts at once only if
            // LevelState.CanDoUndo is already true for the new level.
            ShowUndoBlinkingIfTime();

            InARowTextComponent.gameObject.SetActive(false);
            // An InARowPosition of 0 places the text at +InARowYOffset, and any other value places
            // it at -InARowYOffset. For example, an offset of 200 gives y = 200 or y = -200.
            InARowTextComponent.rectTransform.SetPosY((GameState.CurrentLevel.InARowPosition == 0) ? InARowYOffset : -InARowYOffset);

            UpdateSFXButtonsState();

 			Layout.Reset(Mode, GameState.IsAdsRemoved, BannerState);

            // The tutorial ignores the real banner state and always uses the NoBanner offset.
            BannerFieldOffset.SetLocalY(ScreenParameters.FieldYOffset.Get((Mode == LevelViewMode.Tutorial) ? BannerState.NoBanner : BannerState));
            LevelXText.gameObject.SetActive(false);
            UpdateRemainderCardsAmount();
			
            Layout.TutorialRoot.SetActive(Mode == LevelViewMode.Tutorial);
            TutorialManager.Arrow.SetActive(false);

            NewGamePopupForPremium.SetActive(false);

            // The fading level-number text is shown only in Level mode. In tutorial mode
            // LevelXText stays hidden, as set above.
            if (Mode == LevelViewMode.Level)
            {
                ShowLevelXEffect();
            }
        }

        private void ShowLevelXEffect()
        {
            // Joins the localized word and the level number with a single space.
            LevelXText.text = string.Format("{0} {1}", Loc.Level, GameState.CurrentLevel.Number);
            FadeOutText(LevelXText, GameParameters.FadeOutLevelDuration);
        }
        public void OnBack()
        {
            // Leaving the tutorial marks it finished and returns to the menu. Leaving a level goes
            // to the map without any result being recorded here.
            if (Mode == LevelViewMode.Tutorial)
            {
                TutorialManager.FinishTutorial();
                SwitchTo(MenuView);
            }
            else if (Mode == LevelViewMode.Level)
            {
                SwitchTo(LevelsMapView);
            }
        }

        public override void OnBackKey()
        {
            // The back key is ignored while the lost or won overlay is visible or while the input
            // locker is active, so those states can only be left through their own buttons.
            if (Layout.LostState.activeSelf || Layout.WonState.gameObject.activeSelf || GameFlowManager.LevelViewInputLocker.activeSelf)
            {
                return;
            }
            OnBack();
        }
	
        private void UpdateRemainderCardsAmount()
        {
            // The counter is hidden while the undo hint is visible or when no remainder cards are
            // left. Its text is still refreshed, so it is correct when it reappears.
            var isUndoShown = UndoText.activeSelf;
            var isRemainderCardsShown = LevelState.RemainderCards.Count > 0;
            RemainderCardsAmount.gameObject.SetActive(isRemainderCardsShown && !isUndoShown);
            RemainderCardsAmount.text = LevelState.RemainderCards.Count.ToString();
        }

        public void OnNew()
        {
            // Players who removed ads get a popup and no interstitial. Everyone else switches to
            // NewGameView only inside the interstitial's callback.
            if (GameState.IsAdsRemoved)
            {
                NewGamePopupForPremium.SetActive(true);
            }
            else
            {
                AdNetworksManager.ShowAATKitInterstitial(() =>
                {
                    NewGameView.Mode = NewGameView.NewGameViewMode.GamePlaying;
                    SwitchTo(NewGameView);
                }); 
            }
        }

        private void OnNoMoreMovesDetected()
        {
            // NewGameView is put in GameLost mode, so its back and button handlers restart this
            // level.
            Layout.LostState.SetActive(true);
            NewGameView.Mode = NewGameView.NewGameViewMode.GameLost;
        }

        public void ShowWonState()
        {
            Layout.Buttons.SetActive(false);
            // The won panel's height depends on the current banner state.
            Layout.WonState.SetPosY(ScreenParameters.WonStateY.Get(BannerState));
            Layout.WonState.gameObject.SetActive(true);
            NewGameView.Mode = NewGameView.NewGameViewMode.GameWin;
        }

        public void OnContinue()
        {
            var isReviewShown = false;

            // A review prompt is considered only after a win. With ads removed, the next level is
            // selected and the map opens whatever the review did. Otherwise a shown review skips
            // the interstitial.
            if (NewGameView.Mode == NewGameView.NewGameViewMode.GameWin)
            {
                isReviewShown = ReviewManager.ShowReviewIfTime();
            }

            if (GameState.IsAdsRemoved)
            {
                GameState.SelectNextLevel();
                SwitchTo(LevelsMapView);
            }
            else if (isReviewShown)
            {
            	SwitchTo(NewGameView);
            }
            else
            {
                AdNetworksManager.ShowAATKitInterstitial(() =>
                {
                    SwitchTo(NewGameView);
                }); 
            }
        }

        public void OnPlayAgain()
        {
            MetagameEvents.RestartCurrentLevel.Publish();
        }

        private void ShowUndoBlinkingIfTime()
        {
            // All three conditions must hold: Level mode, no hint yet this level, and undo
            // currently possible.
            if (Mode == LevelViewMode.Level && !_wasUndoShown && LevelState.CanDoUndo())
            {
                _wasUndoShown = true;
                StartCoroutine(UndoTextLifetimeCoroutine());
            }
        }

        /// <summary>
        /// Shows the hint and refreshes the counter, which hides it. After UndoTextBlinkDuration
        /// seconds it hides the hint and refreshes again, so the counter reappears if cards remain.
        /// </summary>
        private IEnumerator UndoTextLifetimeCoroutine()
        {
            UndoText.SetActive(true);
            UpdateRemainderCardsAmount();
            yield return new WaitForSeconds(GameParameters.UndoTextBlinkDuration);
            UndoText.SetActive(false);
            UpdateRemainderCardsAmount();
        }

        private void UpdateSFXButtonsState()
        {
            Layout.SFXFromOffToOnButton.SetActive(!GameState.IsSoundEnabled);
            Layout.SFXFromOnToOffButton.SetActive(GameState.IsSoundEnabled);
        }

        public void OnSwitchOnSFX()
        {
            GameState.SetSoundEnabled(true);
            UpdateSFXButtonsState();
		}

        public void OnSwitchOffSFX()
        {
            GameState.SetSoundEnabled(false);
            UpdateSFXButtonsState();
        }

        private void OnPlayInARowComboUpdated(int inARowValue)
        {
            // Combos are not announced during the tutorial.
            if (Mode == LevelViewMode.Tutorial)
            {
                return;
            }

            if (inARowValue >= InARowThreshold)
            {
                // Clears tweens still running on the text's object before the fade restarts, so a
                // combo that grows while the previous text is fading starts a fresh fade.
                TweenBase.BreakAll(InARowTextComponent.gameObject);
                InARowTextComponent.text = string.Format("{0} {1}", inARowValue, Loc.InARow);
                FadeOutText(InARowTextComponent, InARowFadeOutTime, InARowLifeTime);
            }
        }

        public void OnTutorialOk()
        {
            TutorialManager.FinishTutorial();
            // A tutorial opened from Help returns to the menu. A first-run tutorial goes straight
            // into the tutorial level in Level mode. Mode is set before CmdStartLevel is
            // published, so the next ResetForNewLevel runs with level behavior.
            if (TutorialManager.WasStartedAsHelp)
            {
                SwitchTo(MenuView);
            }
            else
            {
                Mode = LevelViewMode.Level;
                GameState.SelectLevel(TutorialManager.TutorialLevel);
                MetagameEvents.CmdStartLevel.Publish();
            }
        }
    }
}
