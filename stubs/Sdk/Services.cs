// Stand-ins for the analytics, social and crash-report SDKs (Firebase Analytics, Facebook,
// Fabric Crashlytics) and for the PreciseLocale plug-in. Nothing leaves this machine: the
// analytics and Facebook calls are printed, crash-log lines are kept in memory.
using System.Collections.Generic;
using UnityEngine;

namespace Firebase.Analytics
{
    public static class FirebaseAnalytics
    {
        public const string EventLogin = "login";

        public static void LogEvent(string name) => Engine.Print("FirebaseAnalytics. Event " + name + ".");

        public static void LogEvent(string name, string parameterName, int parameterValue) =>
            Engine.Print(string.Format("FirebaseAnalytics. Event {0}, {1} = {2}.", name, parameterName, parameterValue));

        public static void SetUserProperty(string name, string property) =>
            Engine.Print(string.Format("FirebaseAnalytics. User property {0} = {1}.", name, property));
    }
}

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public static class FB
    {
        public static bool IsInitialized { get; private set; }

        public static void Init(InitDelegate onInitComplete = null)
        {
            Engine.Print("FB. Init.");
            Engine.Post(() =>
            {
                IsInitialized = true;
                onInitComplete?.Invoke();
            });
        }

        public static void ActivateApp() => Engine.Print("FB. ActivateApp.");
    }
}

namespace Fabric.Crashlytics
{
    public static class Crashlytics
    {
        private static readonly Queue<string> _lines = new Queue<string>();

        /// <summary>The last lines logged, sent with a crash report.</summary>
        public static IEnumerable<string> Lines => _lines;

        public static void Log(string message)
        {
            _lines.Enqueue(message);
            if (_lines.Count > 64)
            {
                _lines.Dequeue();
            }
        }
    }
}

public static class PreciseLocale
{
    /// <summary>This machine's language, like en-US; en-US where none is set.</summary>
    public static string GetLanguageID() => Application.PreciseLocaleId;
}
