/*
 * Provides debug tools that exist only in development builds; in other builds Awake switches the
 * whole object off. A hidden panel opens after a run of taps alternating between screen halves,
 * and keyboard keys step the cheat solver or switch language. Public methods, called from debug
 * buttons, edit saved unlock, purchase and level progress, play win animations, resize the field
 * and toggle shadows. Preview mode hides chosen objects and turns taps into stepping backward or
 * forward through levels, each started from a cleared saved state.
 */
using Assets.Scripts.Data;
using Assets.Plugins.EntityToPlayerPrefs;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.GameEvents;
using System;
using UnityEngine;

namespace Assets.Scripts.Managers
{
    public class DebugManager : ManagerBase
    {
        /// <summary>
        /// Which half the previous tap landed on; it starts false, as if the last tap was on the
        /// right.
        /// </summary>
        private bool _isLastClickWasOnLeftSide;
        /// <summary>
        /// Number of consecutive taps that alternated sides.
        /// </summary>
        private int _sequenceCounter;

        public GameObject Content;
        public ManualSolver ManualSolver;
        public WinAnimator WinAnimator;
        public I2.Loc.SetLanguage[] LanguageSetters;
        /// <summary>
        /// Alternating taps needed to open the panel.
        /// </summary>
        public int InitializationClicksAmount;
        public UnityEngine.UI.Text LogsTextComponent;

        private Vector2 _bannerSize;
        public AdNetworksManager AdNetworksManager;
        public RectTransform DebugBannerPanel;
        /// <summary>
        /// Once set, Update treats taps only as level navigation and skips the panel gesture and
        /// keys.
        /// </summary>
        private bool _isPreviewModeOn;

        [Header("Previe Mode")]
        public Views.LevelView LevelView;
        public GameObject[] PreviewModeHideObjects;
        public Transform ScaledRoot;
        public Light Light;

        public void Awake()
        {
            if (this.BuildMode == BuildMode.Development)
            {
                this.Content.SetActive(false);
                InitializeLogsHandling();

                Debug.Log(String.Format("Device name: {0}, model: {1}.", SystemInfo.deviceName, SystemInfo.deviceModel));
                // The banner size is stored for SetBannerBottomPosition, and the debug panel is
                // offset from the banner.
                this.Subscribe<AATKitBinding.BannerAlignment, Vector2>(MetagameEvents.BannerCreated, this.OnBannerCreated);
            }
            else
            {
                this.gameObject.SetActive(false);
            }
        }

        public void Update()
        {
            if (_isPreviewModeOn)
            {
                if (Input.GetMouseButtonUp(0))
                {
                    LevelStructure level = null;
                    
                    // The left half steps to the previous level and the right half to the next;
                    // nothing happens when the lookup returns null.
                    if (Input.mousePosition.x < Screen.width / 2f)
                    {
                        level = Static.GetPreviousLevel(GameState.CurrentLevel);
                    }

                    if (Input.mousePosition.x >= Screen.width / 2f)
                    {
                        level = Static.GetNextLevel(GameState.CurrentLevel);
                    }

                    if (level != null)
                    {
                        // The target level's saved state is deleted first, so it starts fresh
                        // instead of resuming.
                        PlayerPrefsMapper.Delete<LevelStateData>(LevelStateData.GetId(level));
                        GameState.SelectLevel(level);
                        MetagameEvents.CmdStartLevel.Publish();
                    }    
                }
            }
            else
            {
                if (Input.GetMouseButtonUp(0))
                {
                    // A tap on the opposite side from the last one extends the run, while a second
                    // tap on the same side resets it to 0. E.g. with InitializationClicksAmount 4
                    // and a fresh start: left gives 1, right 2, left 3, right 4, which opens the
                    // panel and resets the count.
                    if (Input.mousePosition.x < Screen.width / 2f)
                    {
                        if (_isLastClickWasOnLeftSide)
                        {
                            _sequenceCounter = 0;
                        }
                        else
                        {
                            _sequenceCounter++;
                        }

                        _isLastClickWasOnLeftSide = true;
                    }

                    if (Input.mousePosition.x >= Screen.width / 2f)
                    {
                        if (_isLastClickWasOnLeftSide)
                        {
                            _sequenceCounter++;
                        }
                        else
                        {
                            _sequenceCounter = 0;
                        }

                        _isLastClickWasOnLeftSide = false;
                    }

                    if (_sequenceCounter >= InitializationClicksAmount)
                    {
                        _sequenceCounter = 0;
                        this.Content.SetActive(true);
                    }
                }

                if (Input.GetKeyDown(KeyCode.S))
                {
                    TryNextCheatStep();
                }

                // Q, W, E and R apply the first four language setters, so the array needs at least
                // four entries.
                if (Input.GetKeyDown(KeyCode.Q))
                {
                    LanguageSetters[0].ApplyLanguage();
                }

                if (Input.GetKeyDown(KeyCode.W))
                {
                    LanguageSetters[1].ApplyLanguage();
                }

                if (Input.GetKeyDown(KeyCode.E))
                {
                    LanguageSetters[2].ApplyLanguage();
                }

                if (Input.GetKeyDown(KeyCode.R))
                {
                    LanguageSetters[3].ApplyLanguage();
                }
            }
        }

        private void InitializeLogsHandling()
        {
            LogsTextComponent.text = string.Empty;
            // The text component mirrors whatever the log storage reports on each update.
            LogMessagesStorage.OnUpdate(a => LogsTextComponent.text = a);
        }

        private void OnBannerCreated(AATKitBinding.BannerAlignment alignment, Vector2 bannerSize)
        {
            this._bannerSize = bannerSize;
            Views.RemoveBannerPanel.SetBannerPanelOffset(this.DebugBannerPanel, bannerSize, alignment);
        }

        public void SetBannerBottomPosition()
        {
            this.AdNetworksManager.SetBannerBottomPosition(this._bannerSize);
        }

        public void UnlockAllFlowers()
        {
            Debug.Log("DebugManager. UnlockAllFlowers");
            // Unlocking is saved straight away, so it persists after a restart.
            Static.Flowers.ForEach(a => a.IsUnlocked = true);
            PlayerPrefsMapper.Save(Static.Flowers);
        }

        public void ResetUnlockState()
        {
            Debug.Log("DebugManager. ResetUnlockState");
            // Restores each flower to its starting state: unlocked unless it is marked locked on
            // start.
            Static.Flowers.ForEach(a => a.IsUnlocked = !a.IsLockedOnStart);
            PlayerPrefsMapper.Save(Static.Flowers);
        }

        public void RaiseSuccessPurchaseEvent()
        {
            Debug.Log("DebugManager. RaiseSuccessPurchaseEvent");

            // Simulates a purchase by setting and saving the flag, then publishing the purchased
            // event so listeners react.
            GameState.IsAdsRemoved = true;
            GameState.Save();
            MetagameEvents.RemoveAdsPurchased.Publish();
        }

        public void ClearPurchasedState()
        {
            Debug.Log("DebugManager. ClearPurchasedState");
            // Clears and saves the flag; no event is published.
            GameState.IsAdsRemoved = false;
            GameState.Save();
        }

        public void TryNextSolveStep()
        {
            this.ManualSolver.TryNextSolveStep();
        }

        public void TryNextCheatStep()
        {
            this.ManualSolver.TryNextCheatStep();
        }

        public void PlayWinAnimation(int numberOrAnimation)
        {
            // Field cards are hidden first so the animation plays over an empty field.
            LevelState.FieldCards.ForEach(a => a.gameObject.SetActive(false));
            WinAnimator.RunWinAnimationDebug(numberOrAnimation);
        }

        public void StartPreviewMode()
        {
            Debug.Log("Start Preview Mode");
            AdNetworksManager.DeactivateAds();
            PreviewModeHideObjects.ForEach(a => a.SetActive(false));
            _isPreviewModeOn = true;
        }

        public void UnlockAllLevels()
        {
            foreach (var level in Static.Levels)
            {
                var levelProgress = LevelProgress.Get(level.Number);
                // Each call adds one more win to every level, so repeated calls keep counting up.
                levelProgress.WinAmount++;
                levelProgress.Save();
            }
        }

        public void LockAllLevels()
        {
            foreach (var level in Static.Levels)
            {
                var levelProgress = LevelProgress.Get(level.Number);
                levelProgress.WinAmount = 0;
                levelProgress.Save();
            }
        }

        public void IncFieldScale()
        {
            // Each step multiplies the current scale, so the two steps are not exact inverses:
            // 1.05 × 0.95 = 0.9975.
            ScaledRoot.localScale *= 1.05f;
        }

        public void DecFieldScale()
        {
            ScaledRoot.localScale *= 0.95f;
        }

        public void SwitchShadowsOn()
        {
            Light.shadows = LightShadows.Hard;
        }

        public void SwitchShadowsOff()
        {
            Light.shadows = LightShadows.None;
        }
    }
}
