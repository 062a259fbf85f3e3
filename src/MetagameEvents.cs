/*
 * Declares the game's global events as static fields, so components can raise or subscribe to them
 * without holding references to each other. The type arguments of each GameEvent fix the payload
 * its handlers receive, from none up to two values. PlayInARowComboFinishedEventArgs bundles the
 * combo length with a card position into a single payload.
 */
using Assets.Scripts.Data;
using static AATKitBinding;
using Assets.Scripts.Managers;
using Assets.Scripts.Utils.GameEvents;
using Assets.Scripts.Views;
using UnityEngine;

namespace Assets.Scripts
{
    /// <summary>
    /// Payload for PlayInARowComboFinished: the combo count and where the last played card stood.
    /// </summary>
    public class PlayInARowComboFinishedEventArgs
    {
        public int InARowAmount { get; set; }
        public Vector3 LastPlayedCardPosition { get; set; }
    }

    public static class MetagameEvents
    {
        public static GameEvent CmdStartLevel = new GameEvent();
        public static GameEvent LevelGenerated = new GameEvent();
        public static GameEvent NewLevelStarted = new GameEvent();
        public static GameEvent<Card> CardClicked = new GameEvent<Card>();
        /// <summary>
        /// ReviewManager subscribes to this event and to WinStateDetected; a no-moves event resets
        /// its WinsInARow, and a win increments it.
        /// </summary>
        public static GameEvent NoMoreMovesDetected = new GameEvent();
        public static GameEvent WinStateDetected = new GameEvent();
        public static GameEvent RestartCurrentLevel = new GameEvent();
        public static GameEvent CardMovedFromFieldToBase = new GameEvent();
        public static GameEvent CardMovedFromFieldToBaseAnimationFinished = new GameEvent();
        public static GameEvent CardFlipAndStay = new GameEvent();
        public static GameEvent Undo = new GameEvent();
        public static GameEvent UndoAnimationFinished = new GameEvent();
        public static GameEvent CardMovedFromRemainderToBase = new GameEvent();
        public static GameEvent CardMovedFromRemainderToBaseAnimationFinished = new GameEvent();
        public static GameEvent<int> PlayInARowComboUpdated = new GameEvent<int>();
        public static GameEvent<PlayInARowComboFinishedEventArgs> PlayInARowComboFinished = new GameEvent<PlayInARowComboFinishedEventArgs>();
        public static GameEvent<Flower> FlowerGrown = new GameEvent<Flower>();
        public static GameEvent<MapPoint> MapPointClicked = new GameEvent<MapPoint>();
        public static GameEvent<int> LevelPreviewSelected = new GameEvent<int>();
        public static GameEvent<bool> IsSoundEnabledChanged = new GameEvent<bool>();
        public static GameEvent AudioVolumesChanged = new GameEvent();
        public static GameEvent TryRemoveAds = new GameEvent();
        public static GameEvent RemoveAdsPurchased = new GameEvent();
        public static GameEvent RemoveAdsPurchaseFailed = new GameEvent();
        public static GameEvent TryRestorePurchases = new GameEvent();
        public static GameEvent<RestorePurchasesResult> GotRestorePurchasesResult = new GameEvent<RestorePurchasesResult>();
        /// <summary>
        /// The two-argument form delivers the alignment and the Vector2 to handlers together.
        /// </summary>
        public static GameEvent<BannerAlignment, Vector2> BannerCreated = new GameEvent<BannerAlignment, Vector2>();
        public static GameEvent BannerLoaded = new GameEvent();
        public static GameEvent BannerRemoved = new GameEvent();
        public static GameEvent<SoundEffect> CmdPlaySoundEffect = new GameEvent<SoundEffect>();
        public static GameEvent<AudioClip> CmdPlayAudioClip = new GameEvent<AudioClip>();
        /// <summary>
        /// Delivers the clip together with a float value.
        /// </summary>
        public static GameEvent<AudioClip, float> CmdPlayAudioClipWithVolume = new GameEvent<AudioClip, float>();
        public static GameEvent<int> LevelPanelSelected = new GameEvent<int>();
        public static GameEvent InterstitialShown = new GameEvent();
    }
}
