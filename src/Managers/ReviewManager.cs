/*
 * Tracks win streaks across sessions and decides, once a win is shown, whether to start one of two
 * review attempts. Win and no-more-moves events update the streak counters, which are saved
 * through PlayerPrefsMapper together with the two attempt flags. ShowReviewIfTime considers the
 * first attempt until it is done, and only then the second. Each attempt fires on an exact level
 * number or once enough double wins have built up. It then marks itself done, saves, and schedules
 * the popup after DelayAfterWonStateShown seconds.
 */
using Assets.Plugins.EntityToPlayerPrefs;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.GameEvents;
using UnityEngine;
 
namespace Assets.Scripts.Managers
{
    public class ReviewManager : ManagerBase
    {
        [PlayerPrefsField]
        public int WinsInARow { get; set; }

        [PlayerPrefsField]
        public int DoubleWinsAmount { get; set; }

        [PlayerPrefsField]
        public bool IsFirstAttemptDone { get; set; }

        [PlayerPrefsField]
        public bool IsSecondAttemptDone { get; set; }

        public float DelayAfterWonStateShown = 2f;

        public int FirstAttemptLevelNumber = 25;
        public int FirstAttemptDoubleWins = 4;

        public int SecondAttemptLevelNumber = 100;
        public int SecondAttemptDoubleWins = 6;

        public void Awake()
        {
            this.Subscribe(MetagameEvents.WinStateDetected, OnGameWon);
            this.Subscribe(MetagameEvents.NoMoreMovesDetected, OnGameFailed);
            // Loads the PlayerPrefsField properties so the counters and flags carry over from
            // earlier sessions.
            PlayerPrefsMapper.Load(this);
        }

        private void OnGameWon()
        {
            WinsInARow++;
            // A win counts as a double win from the second win in a row onward, so three straight
            // wins give WinsInARow 1, 2, 3 and add 2 to DoubleWinsAmount.
            if (WinsInARow >= 2)
            {
                DoubleWinsAmount++;
            }
            PlayerPrefsMapper.Save(this);
        }

        private void OnGameFailed()
        {
            // Only the streak resets on failure; DoubleWinsAmount keeps growing across broken
            // streaks.
            WinsInARow = 0;
            PlayerPrefsMapper.Save(this);
        }

        public bool ShowReviewIfTime()
        {
            Debug.Log(string.Format("ReviewManager. OnWonStateShown. IsFirstAttemptDone: {0}, IsSecondAttemptDone: {1}, CurrentLevelNumber: {2}, DoubleWinsAmount: {3}.", IsFirstAttemptDone, IsSecondAttemptDone, GameState.CurrentLevel.Number, DoubleWinsAmount));
            
            bool isReviewShown = false;

            if (IsFirstAttemptDone == false)
            {
                // The level test is exact equality, so it matches only on level 25 itself. The
                // double-win test stays true on every later call once 4 is reached.
                if (GameState.CurrentLevel.Number == FirstAttemptLevelNumber || DoubleWinsAmount >= FirstAttemptDoubleWins)
                {
                    DoFirstAttempt();
                    isReviewShown = true;
                }
            }
            else if (IsSecondAttemptDone == false)
            {
                // Reached only after the first attempt is done, so one call never starts both
                // attempts.
                if (GameState.CurrentLevel.Number == SecondAttemptLevelNumber || DoubleWinsAmount >= SecondAttemptDoubleWins)
                {
                    DoSecondAttempt();
                    isReviewShown = true;
                }
            }

            return isReviewShown;
        }

        private void DoFirstAttempt()
        {
            Debug.Log(string.Format("ReviewManager. DoFirstAttempt. Level {0} solved. Double wins amount {1}.", GameState.CurrentLevel.Number, DoubleWinsAmount));
            // The flag is saved before the delayed popup, so the attempt is not repeated even if
            // the app closes during the delay.
            IsFirstAttemptDone = true;
            PlayerPrefsMapper.Save(this);
            this.Invoke(() => ShowReviewPopup(), DelayAfterWonStateShown);
        }

        private void DoSecondAttempt()
        {
            Debug.Log(string.Format("ReviewManager. DoSecondAttempt. Level {0} solved. Double wins amount {1}.", GameState.CurrentLevel.Number, DoubleWinsAmount));
            IsSecondAttemptDone = true;
            PlayerPrefsMapper.Save(this);
            this.Invoke(() => ShowReviewPopup(), DelayAfterWonStateShown);
        }

        /// <summary>
        /// Only writes a log line; both attempts call it after the delay.
        /// </summary>
        public void ShowReviewPopup()
        {
            Debug.Log("ReviewManager. Show review popup.");
        }
    }
}
