/*
 * Layout variant for the level map: its points, banner offset and swipe manager.
 */
using UnityEngine;

namespace Assets.Scripts.Views
{
    public class LevelsMapLayout : LayoutBase
    {
        public MapPoint[] MapPoints;

        public RectTransform BannerOffset;

        public LevelsSwipeManager LevelsSwipeManager;
    }
}
