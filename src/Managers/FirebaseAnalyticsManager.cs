/*
 * Sends menu, gameplay and purchase analytics to Firebase Analytics and tracks three
 * early-retention milestones whose counters and flags persist in PlayerPrefs. Start first logs a
 * login event, then loads the stored values, stamps the first-launch time if there is none, checks
 * the second-day window and schedules the session and play-time timers. After that it adds click
 * listeners to the Inspector-assigned button arrays and subscribes to MetagameEvents. Each
 * milestone sets its flag when it logs and the flag is saved, so a milestone that has been logged
 * and saved is not logged again.
 */
using Assets.Scripts.Utils;
using UnityEngine;
using UnityEngine.UI;
using Firebase.Analytics;
using Assets.Plugins.EntityToPlayerPrefs;
using Assets.Scripts.Utils.GameEvents;
using System;

namespace Assets.Scripts.Managers
{
    public class FirebaseAnalyticsManager : ManagerBase
	{
        /// <summary>
        /// Each array is filled in the Inspector. A click on any button in an array logs that
        /// array's event name with no parameters.
        /// </summary>
        [Header("Menu")]
        public UnityEngine.UI.Button[] StartButtons;
	    public UnityEngine.UI.Button[] OptionButtons;
        public UnityEngine.UI.Button[] FlowersButtons;
        public UnityEngine.UI.Button[] HelpButtons;
        [Header("Map")]
        public UnityEngine.UI.Button[] MapBackButtons;
        [Header("Level")]
        public UnityEngine.UI.Button[] LevelBackButtons;
        public UnityEngine.UI.Button[] LevelNewButtons;
        public UnityEngine.UI.Button[] LevelSoundOffButtons;
        public UnityEngine.UI.Button[] LevelSoundOnButtons;
        [Header("New Game")]
        public UnityEngine.UI.Button[] NewReplayButtons;
        public UnityEngine.UI.Button[] NewBackButtons;
        public UnityEngine.UI.Button[] NewRemoveAdsButtons;
        public UnityEngine.UI.Button[] NewCustomerServiceButtons;
        [Header("Options")]
        public UnityEngine.UI.Button[] OptionsRemoveAdsButtons;
        public UnityEngine.UI.Button[] OptionsRestoreButtons;
        [Header("(X) Remove Banner")]
        public UnityEngine.UI.Button[] RemoveBannerButtons;

        /// <summary>
        /// The properties marked PlayerPrefsField are the values that PlayerPrefsMapper.Load(this)
        /// and Save(this) read and write.
        /// </summary>
        [PlayerPrefsField]
        public bool IsFirstLaunch { get; set; }

        [PlayerPrefsField]
        public DateTime FirstLaunchDate { get; set; }

        /// <summary>
        /// Incremented once per run, by a call scheduled 60 seconds after Start. It is saved at
        /// that point, so it builds up across runs.
        /// </summary>
        [PlayerPrefsField]
        public int SessionsAmount { get; set; }

        /// <summary>
        /// Incremented by a repeating 60-second call and saved on every tick, so it counts total
        /// minutes across runs.
        /// </summary>
        [PlayerPrefsField]
        public int PlayTimeInMinutes { get; set; }

        /// <summary>
        /// This flag and the two below stop their milestone event from being logged a second time.
        /// </summary>
        [PlayerPrefsField]
        public bool WasSecondDayRetention { get; set; }

        [PlayerPrefsField]
        public bool Was4QuickSessions { get; set; }

        [PlayerPrefsField]
        public bool Was1HourPlayTimeIn48Hours { get; set; }

        /// <summary>
        /// The login event is logged before anything else. Persisted state is loaded before the
        /// subscriptions go live.
        /// </summary>
        public void Start()
        {
            LogSessionStarted();
            HandleTimeEvents();
            SubscribeToEvents();
        }

        private void SubscribeToEvents()
        {
            AddLogHandlerToButtons(StartButtons, "clickOnStart");
            AddLogHandlerToButtons(OptionButtons, "clickOnOptions");
            AddLogHandlerToButtons(FlowersButtons, "clickOnFlowers");
            AddLogHandlerToButtons(HelpButtons, "clickOnHelp");
            AddLogHandlerToButtons(MapBackButtons, "clickOnBack_LevelScreen");
            AddLogHandlerToButtons(LevelBackButtons, "clickOnBack_in_game");
            AddLogHandlerToButtons(LevelNewButtons, "clickOnNew");
            AddLogHandlerToButtons(LevelSoundOnButtons, "clickOnMuteON");
            AddLogHandlerToButtons(LevelSoundOffButtons, "clickOnMuteOFF");
            AddLogHandlerToButtons(NewReplayButtons, "ClickOnReplay");
            AddLogHandlerToButtons(NewBackButtons, "clickOnBack_NewGame");
            AddLogHandlerToButtons(NewRemoveAdsButtons, "ClickOnRemoveAds_new_game");
            AddLogHandlerToButtons(NewCustomerServiceButtons, "ClickOnCustomerService");
            AddLogHandlerToButtons(OptionsRemoveAdsButtons, "ClickOnRemoveAds_options");
            AddLogHandlerToButtons(OptionsRestoreButtons, "ClickOnRestore");
            AddLogHandlerToButtons(RemoveBannerButtons, "ClickOnRemoveAds_X");

            // The level number is read from GameState.CurrentLevel when the event fires. Both a
            // new start and a restart log level_start, so a restart counts as another start of the
            // same level.
            MetagameEvents.LevelPanelSelected.Subscribe(this, number => LogEvent("clickOnLevel", "number", number));
            MetagameEvents.Undo.Subscribe(this, () => LogEvent("ClickOnUndo"));
            MetagameEvents.CmdStartLevel.Subscribe(this, () => LogEvent("level_start", "level_number", GameState.CurrentLevel.Number));
            MetagameEvents.RestartCurrentLevel.Subscribe(this, () => LogEvent("level_start", "level_number", GameState.CurrentLevel.Number));
            MetagameEvents.WinStateDetected.Subscribe(this, () => LogEvent("level_won", "level_number", GameState.CurrentLevel.Number));
            MetagameEvents.NoMoreMovesDetected.Subscribe(this, () => LogEvent("level_lost", "level_number", GameState.CurrentLevel.Number));
            MetagameEvents.RemoveAdsPurchased.Subscribe(this, () => LogEvent("PurchaseRemoveAds_Success"));
            MetagameEvents.RemoveAdsPurchaseFailed.Subscribe(this, () => LogEvent("PurchaseRemoveAds_Failed"));
            MetagameEvents.GotRestorePurchasesResult.Subscribe(this, LogRestorePurchaseResult);
            MetagameEvents.InterstitialShown.Subscribe(this, () => LogEvent("FullScreenAdImpression"));
        }

        private void AddLogHandlerToButtons(Button[] buttons, string eventName)
        {
            // Each listener captures eventName in a closure. AddListener adds to the existing
            // listeners and does not replace them, so calling this twice for the same array logs
            // every click twice.
            buttons.ForEach(a => a.onClick.AddListener(() => LogEvent(eventName)));
        }

        private void LogRestorePurchaseResult(RestorePurchasesResult result)
        {
            // Only Success logs Restore_Success. Every other result, including NoConnection and
            // NoAnyPurchases, logs Restore_Failed.
            switch (result)
            {
                case RestorePurchasesResult.Success:
                    LogEvent("Restore_Success");
                    break;
                default:
                    LogEvent("Restore_Failed");
                    break;
            }
        }

        private void HandleTimeEvents()
        {
            // Set to true before loading, so it stays true only if Load leaves it unchanged. The
            // first-launch branch below depends on that.
            IsFirstLaunch = true;
            PlayerPrefsMapper.Load(this);

            if (IsFirstLaunch)
            {
                // On a first launch the current UTC time becomes the fixed reference for all later
                // windows.
                FirstLaunchDate = DateTime.UtcNow;
                IsFirstLaunch = false;
            }

            HandleSecondDayRetention();
            // A single save keeps both a new FirstLaunchDate and the retention flag that may have
            // just been set.
            PlayerPrefsMapper.Save(this);

            // The session counts only once the app has run for 60 seconds. Play time then ticks
            // every 60 seconds, with the first tick at 60 seconds.
            this.Invoke(() => IncreaseSessionsAmount(), 60f);
            this.InvokeRepeating(() => IncreasePlayTimeInMinutes(), 60f, 60f);
        }

        private void HandleSecondDayRetention()
        {
            if (WasSecondDayRetention)
            {
                return;
            }

            // The window runs from 30 to 55 hours after the first launch, with both ends included.
            // For example, a first launch at 10:00 on day 1 gives a window from 16:00 on day 2 to
            // 17:00 on day 3. This check runs only from Start, so a run has to start inside that
            // window to log the event.
            if (DateTime.UtcNow >= FirstLaunchDate.AddHours(30) && DateTime.UtcNow <= FirstLaunchDate.AddHours(55))
            {
                LogEvent("SecondDayRetention_yes");
                WasSecondDayRetention = true;
            }
        }

        private void IncreaseSessionsAmount()
        {
            // The order is increment, then the milestone check, then save, so a flag set by the
            // check is saved together with the new count.
            SessionsAmount++;
            Log("AnalyticsManager. Sessions amount: " + SessionsAmount);
            Handle4QuickSessions();

            PlayerPrefsMapper.Save(this);
        }

        private void Handle4QuickSessions()
        {
            if (Was4QuickSessions)
            {
                return;
            }

            // For example, the fourth counted session logs the event only if it is counted no
            // later than 48 hours after the first launch. Later sessions never log it.
            if (SessionsAmount >= 4 && DateTime.UtcNow <= FirstLaunchDate.AddHours(48))
            {
                LogEvent("FourSessionsIn48hours_yes");
                Was4QuickSessions = true;
            }
        }

        private void IncreasePlayTimeInMinutes()
        {
            PlayTimeInMinutes++;

            // Saved before the check because the counter has changed. The check saves again only
            // when it sets its flag.
            PlayerPrefsMapper.Save(this);
            Handle1HourPlayTimeIn48Hours();
        }

        private void Handle1HourPlayTimeIn48Hours()
        {
            if (Was1HourPlayTimeIn48Hours)
            {
                return;
            }

            // For example, the 60th minute tick logs the event only if it falls within 48 hours of
            // the first launch.
            if (PlayTimeInMinutes >= 60 && DateTime.UtcNow <= FirstLaunchDate.AddHours(48))
            {
                LogEvent("OneHourPlaytime_in48hours");
                Was1HourPlayTimeIn48Hours = true;
                PlayerPrefsMapper.Save(this);
            }
        }

	    private void LogSessionStarted()
	    {
	        LogEvent(FirebaseAnalytics.EventLogin);
	    }

        private void LogEvent(string eventName)
        {
            Log("AnalyticsManager. Log event: " + eventName);

	        // A name longer than 40 characters is only reported as an error. The event is still
	        // sent unchanged.
	        if (eventName.Length > 40)
	        {
	            Debug.LogError("Firebase event name length is too long: " + eventName);
	        }

            FirebaseAnalytics.LogEvent(eventName);
        }

        private void LogEvent(string eventName, string parameterName, int parameterValue)
        {
            Log(string.Format("AnalyticsManager. Log event: {0}, parameter name: {1}, parameter value: {2}.", eventName, parameterName, parameterValue));

            // This uses the same length check as the one-argument overload. The parameter is sent
            // as an integer value.
            if (eventName.Length > 40)
            {
                Debug.LogError("Firebase event name length is too long: " + eventName);
            }

            FirebaseAnalytics.LogEvent(eventName, parameterName, parameterValue);
        }

        /// <summary>
        /// Writes a user property and echoes it to the Unity console first.
        /// </summary>
        private void SetUserProperty(string propertyName, string propertyValue)
        {
            Log(string.Format("AnalyticsManager. Set user property '{0}', value '{1}'.", propertyName, propertyValue));

            FirebaseAnalytics.SetUserProperty(propertyName, propertyValue);
        }

	    private void Log(string message)
	    {
	        // The rich-text color tag makes these messages show in blue in the Unity console.
	        Debug.Log(string.Format("<color=blue>{0}</color>", message));
	    }
	}
}
