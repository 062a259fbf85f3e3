/*
 * Screen listing the flowers. On Awake it picks one of several layouts. While shown, it hides the
 * field items and places the grid for the current banner state. Back and the back key both return
 * to the menu.
 */
using Assets.Scripts.Data;
using Assets.Scripts.Managers;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.Views;
using Firebase.Analytics;
using UnityEngine;

namespace Assets.Scripts.Views
{
    public class FlowersView : ViewBase
    {
        public MenuView MenuView;

        public FlowersLayout[] Layouts;

        public FlowersLayout Layout { get; private set; }

        public GameObject FieldItems;

        public void Awake()
        {
            Layout = this.SelectLayout(Layouts);
        }

        protected override void OnShow()
        {
            FieldItems.SetActive(false);
            Layout.FlowersGrid.SetPosY(ScreenParameters.FlowersGridY.Get(ManagerBase.BannerState));
        }

        protected override void OnHide()
        {
            FieldItems.SetActive(true);
        }

        public void OnBack()
        {
            SwitchTo(MenuView);
        }

        public override void OnBackKey()
        {
            OnBack();
        }
    }
}
