/*
 * Shows a loading overlay while a remove-ads purchase is attempted. The overlay hides on success,
 * on failure, after TimeOut seconds, or when the application pauses. Show schedules the timeout,
 * and both Show and Hide cancel pending Invoke calls on this behaviour first.
 */
using Assets.Scripts.Managers;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.GameEvents;
using UnityEngine;

namespace Assets.Scripts.Views
{
    public class LoadingPopup : ManagerBase
    {
        public GameObject Content;
        public float TimeOut;

        public void Awake()
        {
            this.Subscribe(MetagameEvents.TryRemoveAds, Show);
            this.Subscribe(MetagameEvents.RemoveAdsPurchased, Hide);
            this.Subscribe(MetagameEvents.RemoveAdsPurchaseFailed, Hide);
            Content.SetActive(false);
        }

		private void Show()
        {
            // Clears an earlier pending timeout, so a repeated attempt waits a full TimeOut again.
            CancelInvoke();
            this.Invoke(() => Hide(), TimeOut); 
            Content.SetActive(true);
		}

        private void Hide()
        {
            CancelInvoke();
            Content.SetActive(false);
        }

        /// <summary>
        /// A pause during a visible overlay closes it rather than leaving it stuck.
        /// </summary>
        public void OnApplicationPause(bool isPause)
        {
            if (Content.activeSelf)
            {
                Hide();
            }
        }
    }
}
