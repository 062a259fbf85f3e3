/*
 * Layout asset for one screen type and aspect ratio, holding the card scale, per-level offsets and
 * scales, and vertical positions that depend on the banner. Each BannerPositionValue stores three
 * alternatives, and Get picks one according to the current BannerState.
 */
using System;
using Assets.Scripts.Views;
using UnityEngine;

namespace Assets.Scripts.Data
{
	[CreateAssetMenu()]
	public class ScreenParameters : ScriptableObject
	{
		public LayoutScreenType ScreenType;
		public float AspectRatio;
		public float CardScale;
		public LevelParameters[] LevelParameters;

		[Header("Level")]
		public BannerPositionValue WonStateY;
		public BannerPositionValue UnlockedFlowerY;
		public BannerPositionValue FieldYOffset;

		[Header("Map")]
		public BannerPositionValue LevelsPanelY;
		public float LevelsPanelOffset;

		[Header("Flowers")]
		public BannerPositionValue FlowersGridY;

		public float LevelsPanelOffsetInterpolited { get; set; }

        public float CoordinateScale
        {
            // CardScale 0.5 and DistanceBetweenCards 2 give 0.25.
            get { return CardScale/Static.GameParameters.DistanceBetweenCards; }
        }
	}

	[Serializable]
	public class LevelParameters
	{
		public LevelStructure Level;
		public Vector2 Offset;
		public float FieldScale;

		public LevelParameters(LevelStructure level)
		{
			Level = level;
		}
	}

	[Serializable]
	public class BannerPositionValue
	{
		public float Top;
		public float Bottom;
		public float NoBanner;

		public float Get(BannerState bannerState)
		{
			switch (bannerState)
			{
				case BannerState.NoBanner:
					return NoBanner;
				case BannerState.Top:
					return Top;
				case BannerState.Bottom:
					return Bottom;
				default:
					// Any value other than the three handled cases throws, such as an integer cast
					// to BannerState.
					throw new Exception("Not supported BannerState: " + bannerState);
			}
		}
	}
}
