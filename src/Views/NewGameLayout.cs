/*
 * Holds the buttons and the rate and other-app panels used by the between-rounds screen.
 */
using UnityEngine;

namespace Assets.Scripts.Views
{
    public class NewGameLayout : LayoutBase
    {
		public GameObject TryAgainButton;
		public GameObject ReplayLevelButton;
        public GameObject NextLevelButton;
        public GameObject RemoveAdsButton;

        public OtherAppPanel OtherAppPanel;
        public RatePanel RatePanel;
    }
}
