/*
 * Places a remove-ads button panel next to the banner. Creation events store banner alignment and
 * size, loading sets a flag, and loading or removal calls RefreshButtons. That hides the panel and
 * resets anchors, then shows it only once a banner has loaded and a top or bottom banner is
 * visible, enabling the button for the alignment and fitting anchors to the banner.
 */
using static AATKitBinding;
using Assets.Scripts.Managers;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.GameEvents;
using UnityEngine;

namespace Assets.Scripts.Views
{
	public class RemoveBannerPanel : ManagerBase
	{
		public RectTransform Panel;
		public GameObject TopButton, BottomButton;
		public AdNetworksManager AdNetworksManager;

		private BannerAlignment _bannerAlignment;
		private Vector2 _bannerSize;
		private bool _isAcePlaced;
		private bool _isBannerLoaded;

		public void Awake()
		{
			this.Subscribe<BannerAlignment, Vector2>(MetagameEvents.BannerCreated, OnBannerCreated);
			this.Subscribe(MetagameEvents.BannerRemoved, RefreshButtons);
			this.Subscribe(MetagameEvents.BannerLoaded, OnBannerLoaded);
		}

		private void Show()
		{
			Panel.gameObject.SetActive(true);
		}

		private void Hide()
		{
			Panel.gameObject.SetActive(false);
		}

		private void OnBannerCreated(BannerAlignment bannerAlignment, Vector2 bannerSize)
		{
			_bannerSize = bannerSize;
			_bannerAlignment = bannerAlignment;
		}

		private void OnBannerLoaded()
		{
			_isBannerLoaded = true;
			RefreshButtons();
		}

		public void OnRemoveBanner()
		{
			MetagameEvents.TryRemoveAds.Publish();
		}

		public void RefreshButtons()
		{
			Hide();
			
			Panel.SetAnchorOffset(0, 0, 0, 0);
			if (_isBannerLoaded && AdNetworksManager.IsTopBottomBannerVisible)
			{
				Show();
				TopButton.SetActive(_bannerAlignment == BannerAlignment.TopCenter);
				BottomButton.SetActive(_bannerAlignment == BannerAlignment.BottomCenter);
				Panel.gameObject.SetActive(true);
				SetBannerPanelOffset(Panel, _bannerSize, _bannerAlignment);
			}
		}

		public static void SetBannerPanelOffset(RectTransform panel, Vector2 bannerSize, BannerAlignment bannerAlignment)
		{
			// Sizes become screen fractions; e.g. a 320x50 banner on a 1080x1920 screen gives
			// vertical 0.026, horizontal 0.296 and padding 0.352 per side.
			float verticalOffset = bannerSize.y / ScreenManager.ScreenHeight;
			float horizontalOffset = bannerSize.x / ScreenManager.ScreenWidth;
			float horizontalPadding = (1 - horizontalOffset) / 2;

			// A bottom banner sets only offsetMin, a top banner only offsetMax; the other stays 0.
			float offsetMin = (bannerAlignment == BannerAlignment.BottomCenter) ? 1 - verticalOffset : 0;
			float offsetMax = (bannerAlignment == BannerAlignment.TopCenter) ? 1 - verticalOffset : 0;
			
			panel.SetAnchorOffset(horizontalPadding, offsetMin, horizontalPadding, offsetMax);
		}
	}
}
