/*
 * Tuning asset read through Static.GameParameters, holding animation times, delays, URLs, debug
 * choices and butterfly motion ranges. Each Vector2 range keeps its minimum in x and its maximum
 * in y, since callers pass x and y as the bounds of a random draw.
 */
using UnityEngine;

namespace Assets.Scripts.Data
{
    [CreateAssetMenu()]
    public class GameParameters : ScriptableObject
    {
        public int CardsInDeck;
        public float CardFlipAnimationTime;
        public float CardMoveAnimationTime;
        public float CardOpenAnimationTime;
        public float PauseBeforeUndoToField;
        public float BaseDZ;
        public float DelayBeforeOpenTopCards;
        public float NoMoreMovesDetectionDelay;
        public float WinStateDetectionDelay;
        public float LockedFlowerAlphaInGrid;
        public string SupportEmail;
        /// <summary>
        /// CoordinateScale in ScreenParameters divides CardScale by this value, so zero would yield
        /// an infinite scale.
        /// </summary>
        public float DistanceBetweenCards;

        [Header("Level View")]
        public float UndoTextBlinkDuration;

        public float FadeOutLevelDuration;

        [Header("URLs")]
        public string RegionLinksUrl;
        public string OtherAppsUrl;

        [Header("Debug")]
        public Language DebugLanguage;
        public DebugBannerAlignment DebugBannerAlignment;

        [Header("Butterflies")]
        public float FlipDiration;
        public float FlipScale;
        /// <summary>
        /// Passed to Random.Range as min and max; (20, 60) gives a speed between 20 and 60 local
        /// units per second, because movement is multiplied by deltaTime.
        /// </summary>
        public Vector2 SpeedRange;
        public Vector2 SpeedChangePeriodRange;
        public Vector2 DelayBetweenFlipRange;
        public Vector2 SizeScaleRange;

        [Header("Butterflies - Level")]
        public Vector2 LevelScaleRange;
        public float AppearDuration;

        [Header("Butterflies - Map")]
        public int ButterfliesAmount;
        public Vector2 AngleSpeedRange;
        public int ComboButterflyAppearCombo = 10;
        public float ComboButterflyFlyDownDelay = 1.5f;
        /// <summary>
        /// Seconds a butterfly must exist before FlyingInRectBehaviour may hide it for being
        /// outside its border.
        /// </summary>
        public float ComboButterflyMinimumLifetime = 5f;
    }
}
