/*
 * Show and Hide first toggle Content, then run the subclass hook, then raise the public event, so
 * listeners see the view after the subclass has updated it. SwitchTo hides this view before it
 * shows the target, so OnHideEvent fires before the next view's OnShowEvent.
 */
using System;
using System.Linq;
using Assets.Scripts.Managers;
using Assets.Scripts.Views;
using UnityEngine;

namespace Assets.Scripts.Utils.Views
{
    /// <summary>
    /// A screen whose Content is shown or hidden as a whole; ViewsController hides every Content
    /// at start and shows its StartView.
    /// </summary>
    public abstract class ViewBase : ManagerBase
    {
        public GameObject Content;

        public event Action<ViewBase> OnShowEvent;
        public event Action<ViewBase> OnHideEvent;

        public bool IsActive
        {
            // Reads activeSelf, so this stays true while Content is active even if a parent of
            // Content is inactive.
            get { return Content.activeSelf; }
        }

        public void Show()
        {
            Content.SetActive(true);
            OnShow();
            if (OnShowEvent != null)
            {
                OnShowEvent(this);
            }
        }

        public void Hide()
        {
            Content.SetActive(false);
            OnHide();
            if (OnHideEvent != null)
            {
                OnHideEvent(this);
            }
        }

        protected virtual void OnShow()
        {
        }

        protected virtual void OnHide()
        {
        }

        protected void SwitchTo(ViewBase view)
        {
            Hide();
            view.Show();
        }

        public abstract void OnBackKey();

        /// <summary>
        /// Activates the layout made for this screen type and hides the others.
        /// </summary>
        protected T SelectLayout<T>(T[] layouts) where T : LayoutBase
        {
            var screenType = ScreenManager.GetScreenType();
            layouts.ForEach(a => a.gameObject.SetActive(a.ScreenType == screenType));
            // Single throws when no layout, or more than one, matches the screen type. The
            // SetActive pass has already run by then, so every layout may be left hidden.
            return layouts.Single(a => a.ScreenType == screenType);
        }

        protected void AndroidMoveGameToBack()
        {
            Debug.Log("ViewBase. Move game to back.");
            var activity = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity");
            activity.Call<bool>("moveTaskToBack", true);
        }
    }
}
