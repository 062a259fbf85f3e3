// Stand-in for the AATKit ads SDK's Unity binding (global class AATKitBinding). No ad network is
// reached: a placement "loads" on the next frame once auto-reload starts, and the SDK's callbacks
// reach the object named in Init through SendMessage, as the native plug-in sends them.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class AATKitBinding
{
    public enum BannerAlignment
    {
        TopLeft,
        TopCenter,
        TopRight,
        BottomLeft,
        BottomCenter,
        BottomRight
    }

    public enum PlacementSize
    {
        Banner320x53,
        Banner768x90,
        Banner300x250,
        Fullscreen,
        BannerAuto
    }

    public enum PlacementContentGravity
    {
        Top,
        Bottom,
        Center
    }

    private class Placement
    {
        public PlacementSize Size;
        public bool IsLoaded;
        public bool IsAutoReload;
        public bool IsInView = true;
        public bool IsShown;
        public string Where = string.Empty;
    }

    private static readonly Dictionary<string, Placement> _placements = new Dictionary<string, Placement>();
    private static string _objectName;

    public static bool ScriptLogEnabled { get; set; }

    /// <summary>Stand-in only: the placements on screen now, with where they sit.</summary>
    public static IEnumerable<string> ShownPlacements =>
        _placements.Where(a => a.Value.IsShown && a.Value.IsInView && a.Value.IsLoaded && a.Value.Size != PlacementSize.Fullscreen)
            .Select(a => a.Key + " " + a.Value.Where);

    private static void Log(string message) => Engine.Print("AATKit. " + message);

    /// <summary>
    /// Returns fixed text here, whereas the SDK returns its own version string.
    /// </summary>
    public static string GetVersion() => "stand-in";

    public static void Init(string objectName)
    {
        _objectName = objectName;
        Log("Init, callbacks to " + objectName + ".");
    }

    public static void SetDebugShakeEnabled(bool isEnabled) => Log("Debug shake enabled: " + isEnabled + ".");

    public static void SetDebugEnabled() => Log("Debug enabled.");

    public static string GetDebugInfo() => string.Join(", ", _placements.Select(a => a.Key + ": " + a.Value.Size + (a.Value.IsLoaded ? " loaded" : string.Empty)));

    public static Vector2 CreatePlacement(string placementName, PlacementSize size)
    {
        _placements[placementName] = new Placement { Size = size };
        Log(string.Format("Create placement {0}, {1}.", placementName, size));
        return GetSize(size);
    }

    private static Vector2 GetSize(PlacementSize size)
    {
        switch (size)
        {
            case PlacementSize.Banner320x53: return new Vector2(320, 53);
            case PlacementSize.Banner768x90: return new Vector2(768, 90);
            case PlacementSize.Banner300x250: return new Vector2(300, 250);
            case PlacementSize.Fullscreen: return new Vector2(Screen.width, Screen.height);
            default: return Screen.width >= 1536 ? new Vector2(728, 90) : new Vector2(320, 50);
        }
    }

    public static void SetPlacementPosition(string placementName, int x, int y) => _placements[placementName].Where = string.Format("at ({0}, {1})", x, y);

    public static void SetPlacementAlignment(string placementName, BannerAlignment alignment) => _placements[placementName].Where = alignment.ToString();

    /// <summary>
    /// Empty body, so the gravity is ignored; the SDK uses it to place the ad's content inside its
    /// placement.
    /// </summary>
    public static void SetPlacementContentGravity(string placementName, PlacementContentGravity gravity)
    {
    }

    public static void AddPlacementToView(string placementName) => _placements[placementName].IsInView = true;

    public static void RemovePlacementFromView(string placementName)
    {
        _placements[placementName].IsInView = false;
        Log("Remove placement from view: " + placementName + ".");
    }

    public static bool ShowPlacement(string placementName)
    {
        var placement = _placements[placementName];
        placement.IsShown = true;
        Log("Show placement " + placementName + ".");
        if (placement.Size == PlacementSize.Fullscreen)
        {
            if (!placement.IsLoaded)
            {
                return false;
            }
            placement.IsLoaded = false;
            Engine.Post(() =>
            {
                Log("Fullscreen ad closed: " + placementName + ".");
                Send("OnResumeAfterAd", placementName);
                Load(placementName);
            });
        }
        return true;
    }

    public static void StartPlacementAutoReload(string placementName)
    {
        _placements[placementName].IsAutoReload = true;
        Load(placementName);
    }

    public static void StopPlacementAutoReload(string placementName) => _placements[placementName].IsAutoReload = false;

    public static bool HasAdForPlacement(string placementName) => _placements.TryGetValue(placementName, out var placement) && placement.IsLoaded;

    private static void Load(string placementName)
    {
        Engine.Post(() =>
        {
            var placement = _placements[placementName];
            if (placement.IsAutoReload && !placement.IsLoaded)
            {
                placement.IsLoaded = true;
                Log("Have ad: " + placementName + ".");
                Send("OnHaveAd", placementName);
            }
        });
    }

    private static void Send(string method, string placementName) => GameObject.Find(_objectName)?.SendMessage(method, placementName);
}
