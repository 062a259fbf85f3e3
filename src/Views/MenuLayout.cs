/*
 * Holds the menu's two alternative layouts, one with no banner and one for a bottom banner. Each
 * switch method activates exactly one of them.
 */
using UnityEngine;

namespace Assets.Scripts.Views
{
    public class MenuLayout : LayoutBase
    {
	    public GameObject NoBannerLayout;
        public GameObject BottomBannerLayout;

        public void SwitchToNoBannerLayout()
        {
            NoBannerLayout.SetActive(true);
            BottomBannerLayout.SetActive(false);
        }

        public void SwitchToBottomBannerLayout()
        {
            NoBannerLayout.SetActive(false);
            BottomBannerLayout.SetActive(true);
        }
   }
}
