/*
 * Starts the app. It keeps itself across scene loads, caps the frame rate at 60 and forwards every
 * Unity log message to Crashlytics and LogMessagesStorage. After data migration it loads build
 * scene 1 once Lifetime seconds have passed.
 */
using Assets.Scripts.Utils;
using UnityEngine;

namespace Assets.Scripts.Managers
{
    public class StartupManager : MonoBehaviour
    {
        public float Lifetime = 3f;

        public void Awake()
        {
            Debug.Log("StartupManager. Awake");
            DontDestroyOnLoad(this);
            Application.targetFrameRate = 60;
            Application.logMessageReceivedThreaded += OnLogMessageReceivedThreaded;
        }
        
        /// <summary>
        /// Runs on whichever thread emitted the log, not necessarily the main thread.
        /// </summary>
        private void OnLogMessageReceivedThreaded(string logMessage, string stackTrace, LogType type)
        {
            Fabric.Crashlytics.Crashlytics.Log(logMessage);
            LogMessagesStorage.Log(logMessage, stackTrace, type);
        }

        public void Start()
        {
            Debug.Log("StartupManager.Start");

            (new DataMigrator()).Migrate();
            this.Invoke(() => LoadMainScene(), Lifetime);
        }

        private void LoadMainScene()
        {
            UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(1);
        }
    }
}
