/*
 * Drives the level lifecycle from MetagameEvents. Starting or restarting a level either restores
 * saved level state or builds a fresh level. A win records progress, plays the win animation,
 * optionally unlocks a reward flower and shows the won state. Running out of moves records a loss.
 * Whether saved LevelState exists for the current level decides between resuming and starting
 * fresh.
 */
using System.Collections;
using Assets.Scripts.Data;
using Assets.Scripts.Utils.GameEvents;
using Assets.Scripts.Views;
using UnityEngine;

namespace Assets.Scripts.Managers
{
    public class GameFlowManager : ManagerBase
    {
        public WinAnimator WinAnimator;
        public LevelView LevelView;
        public FlowersManager FlowersManager;
        public AudioManager AudioManager;

        public LevelGenerator LevelGenerator;
        public GameObject LevelViewInputLocker;

        public void Awake()
        {
            MetagameEvents.CmdStartLevel.Subscribe(this, InitializeLevel);
            MetagameEvents.RestartCurrentLevel.Subscribe(this, OnRestartCurrentLevel);
            MetagameEvents.WinStateDetected.Subscribe(this, OnWinStateDetected);
            MetagameEvents.NoMoreMovesDetected.Subscribe(this, OnNoMoreMovesDetected);
        }

        private void InitializeLevel()
        {
            // LevelState is reset to the current level's id before the saved data is checked. Old
            // flower sprites are removed before any new ones are placed.
            LevelState.InitializeNew(LevelStateData.GetId(GameState.CurrentLevel));
            FlowersManager.Clear();
            LevelView.BasePanel.SetActive(true);

            // Resume path: the saved layout and flowers are rebuilt from the stored data, and
            // NewLevelStarted is not published.
            if (LevelState.Exists(GameState.CurrentLevel))
            {
                var s = LevelState.LoadData(GameState.CurrentLevel);
                LevelGenerator.LoadStoredLevel(GameState.CurrentLevel, s);
                FlowersManager.AddStoredFlowers(s.GetStoredFlowerPositions());
            }
            else
            {
                // Fresh path: any leftover data is cleared and NewLevelStarted is published.
                // LevelGenerated below is published on both paths.
                LevelState.ClearData();
                LevelGenerator.InitializeNewLevel(GameState.CurrentLevel);
                MetagameEvents.NewLevelStarted.Publish();
            }

            MetagameEvents.LevelGenerated.Publish();
        }

        private void OnRestartCurrentLevel()
        {
            // Saved data is deleted first so that InitializeLevel takes the fresh path.
            LevelState.DeleteData();
            InitializeLevel();
        }

        private void OnWinStateDetected()
        {
            StartCoroutine(GameWonCoroutine());
        }

        private IEnumerator GameWonCoroutine()
        {
            // Input stays locked for the whole sequence and is unlocked only on its last step.
            LevelViewInputLocker.SetActive(true);
            GameState.WinsInARow++;
            GameState.Save();

            var levelProgress = LevelProgress.Get(GameState.CurrentLevel.Number);
            levelProgress.WinAmount++;
            levelProgress.Save();

            // Saved state is deleted before the animation, so reopening this level starts it
            // fresh.
            LevelState.DeleteData();

            // The streak is passed after the increment, so a third win in a row passes 3.
            AudioManager.PlayGameWonSFX(GameState.WinsInARow);
            yield return WinAnimator.RunRandomWinAnimation();

            LevelView.BasePanel.SetActive(false);

            var shouldUnlockFlower = FlowersManager.ShouldUnlockFlower(GameState.CurrentLevel);
            if (shouldUnlockFlower)
            {
                yield return FlowersManager.ShowUnlockFlowerCoroutine(GameState.CurrentLevel);
            }

            LevelView.ShowWonState();
            LevelViewInputLocker.SetActive(false);
        }

        private void OnNoMoreMovesDetected()
        {
            // A loss resets the win streak and deletes the saved state, so the next attempt starts
            // fresh.
            GameState.WinsInARow = 0;
            GameState.Save();

            var progress = LevelProgress.Get(GameState.CurrentLevel.Number);
            progress.LostAmount++;
            progress.Save();

            LevelState.DeleteData();
        }
    }
}
