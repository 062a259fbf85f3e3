/*
 * Adapts the scene and layout data to the platform and screen shape. Awake sets light shadows by
 * platform and leaves active only the PlatformOnly views that match the current platform. Static
 * helpers sort the aspect ratio into one of three layout types and cache the result after the
 * first call. They also pick a ScreenParameters asset: by layout type on iOS, and by nearest
 * aspect ratio with an interpolated levels-panel offset in the Editor. Any other platform throws.
 */
using System.Linq;
using Assets.Scripts.Data;
using Assets.Scripts.Views;
using UnityEngine;

namespace Assets.Scripts.Managers
{
    public class ScreenManager : ManagerBase
    {
        public Light Light;
        public GameObject Views;
        public Transform BannerOffset;

        public static int ScreenHeight
        {
            get
            {
                return Screen.height;
            }
        }

        public static int ScreenWidth
        {
            get
            {
                return Screen.width;
            }
        }

        public void Awake()
        {
            Light.shadows = Platform == TargetPlatform.Editor ? LightShadows.None : LightShadows.Hard;
            UpdateTargetOnlyElements();
        }

        private void UpdateTargetOnlyElements()
        {
            // Passing true includes inactive children, so a view hidden earlier can be switched
            // back on.
            foreach (PlatformOnly platformOnly in Views.GetComponentsInChildren<PlatformOnly>(true))
            {
                platformOnly.gameObject.SetActive(platformOnly.Platform == Platform);
            }
        }

        /// <summary>
        /// Cached for the process lifetime, so a later resolution change does not alter the type.
        /// </summary>
        private static LayoutScreenType? _layoutScreenType;
        public static LayoutScreenType GetScreenType()
        {
            if (_layoutScreenType == null)
            {
                // Multiplying by 1f forces float division. For example, 1920x1080 gives 1.777, a
                // portrait screen gives a value below 1, and 2048x1536 gives 1.333.
                float aspectRatio = ScreenWidth * 1f / ScreenHeight;

                // Bands: up to 1.71 is LikeIPad133 (including every portrait ratio), from 2.165 up
                // is LikeIPhoneX, and the rest is LikePixel177. For example, 2532x1170 gives 2.164
                // and lands in LikePixel177.
                if (aspectRatio <= 1.71)
                {
                    _layoutScreenType = LayoutScreenType.LikeIPad133;
                }
                else if (aspectRatio >= 2.165)
                {
                    _layoutScreenType = LayoutScreenType.LikeIPhoneX;
                }
                else
                {
                    _layoutScreenType = LayoutScreenType.LikePixel177;
                }

                Debug.Log(string.Format("Layout screen type '{0}', aspect ratio '{1}', screen width '{2}', height '{3}'", _layoutScreenType, aspectRatio, ScreenWidth, ScreenHeight));
            }

            return _layoutScreenType.Value;
        }

        public static ScreenParameters CreateScreenParameters()
        {
            if (Static.Platform == TargetPlatform.iOS)
            {
                LayoutScreenType screenType = GetScreenType();
                // Single throws unless exactly one asset in Resources has this layout type.
                return Resources.LoadAll<ScreenParameters>(string.Empty).Single(a => a.ScreenType == screenType);
            }
            if (Static.Platform == TargetPlatform.Editor)
            {
                // Sorting by aspect ratio lets the neighbours just below and just above the
                // current ratio be found with LastOrDefault and FirstOrDefault.
                ScreenParameters[] allScreenParameters = Resources.LoadAll<ScreenParameters>(string.Empty)
                    .OrderBy(a => a.AspectRatio)
                    .ToArray();

                float aspectRatio = ScreenWidth * 1f / ScreenHeight;
                
                ScreenParameters leftScreenParameters = allScreenParameters.Where(a => a.AspectRatio <= aspectRatio).LastOrDefault();
                // If the ratio is below every asset, both sides become the first asset; if it is
                // above every asset, both become the last. In either case t ends up 0.
                if (leftScreenParameters == null)
                {
                    leftScreenParameters = allScreenParameters.First();
                }

                ScreenParameters rightScreenParameters = allScreenParameters.Where(a => a.AspectRatio >= aspectRatio).FirstOrDefault();
                if (rightScreenParameters == null)
                {
                    rightScreenParameters = allScreenParameters.Last();
                }

                // On an equal distance the right neighbour wins, because the comparison is strict.
                ScreenParameters closestScreenParameters = Mathf.Abs(leftScreenParameters.AspectRatio - aspectRatio) < Mathf.Abs(rightScreenParameters.AspectRatio - aspectRatio) ? leftScreenParameters : rightScreenParameters;
                // With assets at 1.5 and 2.0 and a ratio of 1.8, t = 0.3 / 0.5 = 0.6. The closest
                // asset is 2.0, and its offset becomes Lerp(left, right, 0.6).
                float t = (rightScreenParameters == leftScreenParameters ? 0 : (aspectRatio - leftScreenParameters.AspectRatio) / (rightScreenParameters.AspectRatio - leftScreenParameters.AspectRatio));
                // The interpolated offset is written onto the chosen asset instance itself, which
                // is then returned.
                closestScreenParameters.LevelsPanelOffsetInterpolited = Mathf.Lerp(leftScreenParameters.LevelsPanelOffset, rightScreenParameters.LevelsPanelOffset, t);

                Debug.Log(string.Format("ScreenParameter:'{0}', aspectRatio:'{1}', t:'{2}'", closestScreenParameters, aspectRatio, t));
                return closestScreenParameters;
            }

            throw new System.Exception("Not supported platform: " + Static.Platform);
        }
    }
}
