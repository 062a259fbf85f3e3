/*
 * Drives AATKit ads: a top or bottom banner, a fixed-size center banner and a fullscreen
 * interstitial. Start subscribes to the remove-ads purchase and, unless ads are already removed,
 * initializes the SDK once and creates all three placements. Each time a view is shown, a
 * coroutine uses NewGameView and LevelView to decide which banners should be visible, one step per
 * frame. Show and hide helpers call the SDK only while it is initialized, but always update their
 * visibility flags. An interstitial's completion callback runs at most once, either at once when
 * no ad can be shown or when the SDK reports resuming after the ad.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Assets.Scripts;
using Assets.Scripts.Managers;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.GameEvents;
using Assets.Scripts.Utils.Views;
using Assets.Scripts.Views;
using BannerState = Assets.Scripts.BannerState;
using RandomUtil = Assets.Scripts.Utils.RandomUtil;

namespace Assets.Scripts.Managers
{
    public class AdNetworksManager : ManagerBase
    {
        /// <summary>
        /// Placement names passed to the AATKitBinding calls and compared against in the SDK
        /// callbacks.
        /// </summary>
        private const string BannerId = "BannerPlacementId";
        private const string CenterBannerId = "CenterBannerId";
        private const string InterstitialId = "InterstitialId";

        /// <summary>
        /// Set in InitAATKit and cleared by DeactivateAds; gates the SDK calls in the banner show
        /// and hide helpers.
        /// </summary>
        private bool _isAATKitInitialized;

        /// <summary>
        /// Pending between ShowAATKitInterstitial and the resume callback;
        /// FinishInterstitialCallback clears it after invoking, so it runs at most once.
        /// </summary>
        private Action _interstitialFinishCallback;

        /// <summary>
        /// Debug labels that FillDebugInformation fills with device and center banner metrics.
        /// </summary>
        public Text DeviceModel;
        public Text ScreenSize;
        public Text BannerSize;
        public Text BannerPosition;
        
        /// <summary>
        /// Chosen once at initialization; decides both the banner alignment and its content
        /// gravity.
        /// </summary>
        private AATKitBinding.BannerAlignment _bannerAlignment;

        [Header("Displaying management")]
        public ViewsController ViewsController;
        public LevelView LevelView;
        public NewGameView NewGameView;
        public RemoveBannerPanel RemoveBannerPanel;

        public AdNetworksManager()
        {
            
        }
        
        private Vector2 _centerBannerSize;
        private int _centerBannerLeft;
        private int _centerBannerTop;
        private bool _isCenterBannerVisible;

        public void Start()
        {
            this.Subscribe(MetagameEvents.RemoveAdsPurchased, () => DeactivateAds());
            // Set before Initialize, so it stays NoBanner when ads are already removed and the SDK
            // is never initialized.
            BannerState = BannerState.NoBanner;

            Initialize();
        }

        private void Initialize()
        {
            if (GameState.IsAdsRemoved)
            {
                Debug.Log("AdNetworksManager. Ads was removed. Will not activate ads.");
                return;
            }            
            
            InitAATKit();
        }

        private void InitAATKit()
        {
            // Prevents creating placements twice; DeactivateAds also clears this flag.
            if (!_isAATKitInitialized)
            {
                _isAATKitInitialized = true;

                Debug.Log("AdNetworksManager. InitAATKit. Version: " + AATKitBinding.GetVersion());

                AATKitBinding.Init(gameObject.name);
                
                AATKitBinding.ScriptLogEnabled = false;
                // enable shake to show debug 
                AATKitBinding.SetDebugShakeEnabled(BuildMode == BuildMode.Development);

                // enable test ads
                if (BuildMode == BuildMode.Development)
                {
                    AATKitBinding.SetDebugEnabled();
                    
                    // log debug info (useful when filling a support request)
                    string debugInfo = AATKitBinding.GetDebugInfo();
                    Debug.Log("AdNetworksManager. Debug info: " + debugInfo);
                }

                // InitializeDisplaying runs last, so the first visibility pass happens after every
                // placement exists.
                InitializeTopBottomBanner();

                InitializeCenterBanner();
                
                InitializeInterstitial();

                InitializeDisplaying();
            }
        }

        private void InitializeTopBottomBanner()
        {
            _bannerAlignment = GetRandomTopBottomBannerAlignment();
            
            Debug.Log("AdNetworksManager. Create Ad banner, alignment: " + _bannerAlignment);
            
            Vector2 bannerSize = AATKitBinding.CreatePlacement(BannerId, GetBannerPlacementSize());
            SetTopBottomBannerPosition();
     
            BannerState = _bannerAlignment == AATKitBinding.BannerAlignment.TopCenter ? BannerState.Top : BannerState.Bottom;
            MetagameEvents.BannerCreated.Publish(_bannerAlignment, bannerSize);
        }

        private AATKitBinding.BannerAlignment GetRandomTopBottomBannerAlignment()
        {
            // LikeIPhoneX screens always get a top banner; other screens get an alignment from
            // RandomUtil.Next between the two values.
            if (ScreenManager.GetScreenType() == LayoutScreenType.LikeIPhoneX)
                return AATKitBinding.BannerAlignment.TopCenter;
            
            return RandomUtil.Next(AATKitBinding.BannerAlignment.BottomCenter, AATKitBinding.BannerAlignment.TopCenter);
        }
        
        private AATKitBinding.PlacementSize GetBannerPlacementSize()
        {
            // Only an Android screen of exactly 800x1280 gets the fixed 320x53 size; every other
            // screen uses BannerAuto.
            if (Target.Platform == TargetPlatform.Android && Screen.width == 800 && Screen.height == 1280)
            {
                return AATKitBinding.PlacementSize.Banner320x53;
            }
            
            return AATKitBinding.PlacementSize.BannerAuto;
        }
        
        /// <summary>
        /// Centers the banner horizontally at the screen bottom: a 1080x1920 screen with a 320x50
        /// banner gives x = (1080-320)/2 = 380 and y = 1920-50 = 1870.
        /// </summary>
        public void SetBannerBottomPosition(Vector2 bannerSize)
        {
            int x = ((int)Screen.width - (int)bannerSize.x)/2;
            int y = (int)Screen.height - (int)bannerSize.y;
            
            Debug.Log(string.Format("Set banner bottom position, size: {0}, posX: {1}, posY: {2}.", bannerSize, x, y));
            
            AATKitBinding.SetPlacementPosition(BannerId, x, y);
        }

        public bool IsTopBottomBannerVisible { get; private set; }
        
        /// <summary>
        /// The flag is set even without an initialized SDK, so UpdateTopBottomBannerVisibility does
        /// not try to show the banner again.
        /// </summary>
        private void ShowTopBottomBanner()
        {
            if (_isAATKitInitialized)
            {
                AATKitBinding.AddPlacementToView(BannerId);
                // Alignment and gravity are reapplied on every show, after the placement is added
                // back to the view.
                SetTopBottomBannerPosition();
                AATKitBinding.ShowPlacement(BannerId);
                AATKitBinding.StartPlacementAutoReload(BannerId);
            }

            IsTopBottomBannerVisible = true;
        }

        private void SetTopBottomBannerPosition()
        {
            AATKitBinding.SetPlacementAlignment(BannerId, _bannerAlignment);
            var gravity = _bannerAlignment == AATKitBinding.BannerAlignment.BottomCenter 
                ? AATKitBinding.PlacementContentGravity.Bottom 
                : AATKitBinding.PlacementContentGravity.Top;
            AATKitBinding.SetPlacementContentGravity(BannerId, gravity);
        }

        private void HideTopBottomBanner()
        {
            if (_isAATKitInitialized)
            {
                AATKitBinding.StopPlacementAutoReload(BannerId);
                AATKitBinding.RemovePlacementFromView(BannerId);
            }

            IsTopBottomBannerVisible = false;
        }
        
        /// <summary>
        /// The banner is created and positioned, then removed from view at once; ShowCenterBanner
        /// adds it back while NewGameView is active.
        /// </summary>
        private void InitializeCenterBanner()
        {
            _centerBannerSize = AATKitBinding.CreatePlacement(CenterBannerId, AATKitBinding.PlacementSize.Banner300x250);
            
            Debug.Log("AdNetworksManager. Center banner size: " + _centerBannerSize);
            
            SetCenterBannerPosition();
            
            AATKitBinding.RemovePlacementFromView(CenterBannerId);
            
            FillDebugInformation();
        }

        private void FillDebugInformation()
        {
            DeviceModel.text = string.Format("Device Model: {0}", SystemInfo.deviceModel);
            ScreenSize.text = string.Format("Screen size ({0}, {1})", Screen.width, Screen.height);
            BannerSize.text = string.Format("Banner Size: {0}", _centerBannerSize);
            BannerPosition.text = string.Format("Banner Position: ({0}, {1})", _centerBannerLeft, _centerBannerTop);
        }
        
        public void ShowCenterBanner()
        {
            if (_isAATKitInitialized)
            {
                AATKitBinding.AddPlacementToView(CenterBannerId);
                SetCenterBannerPosition();
                AATKitBinding.ShowPlacement(CenterBannerId);
                AATKitBinding.StartPlacementAutoReload(CenterBannerId);
            }

            _isCenterBannerVisible = true;
        }

        private void SetCenterBannerPosition()
        {
            // Ratio of the returned width to the nominal 300; positions are divided by it, e.g. a
            // returned width of 600 gives scale 2.
            float scale = _centerBannerSize.x / 300;

            LayoutScreenType screenType = ScreenManager.GetScreenType();

            // Pinned to the left edge and flush with the bottom in scaled units: height 2340,
            // banner height 500 and scale 2 give top (2340-500)/2 = 920; a 1331-wide screen moves
            // it up 50 more.
            if (screenType == LayoutScreenType.LikePixel177) 
            {
                _centerBannerLeft = 0;
                _centerBannerTop = (int)((Screen.height - _centerBannerSize.y) / scale);
                if (Screen.width == 1331)
                    _centerBannerTop -= 50; 
            } 
            else 
            {
                bool isiPad133 = ScreenManager.GetScreenType() == LayoutScreenType.LikeIPad133;
                // Centered within the left part of the screen, 42% wide on LikeIPad133 and half
                // otherwise: a 1536x2048 screen with a 600x500 banner at scale 2 gives left
                // (768-600)/4 = 42 and top (2048-500)/4 = 387.
                float width = Screen.width * (isiPad133 ? 0.42f : 0.5f);
                _centerBannerLeft = (int)((width - _centerBannerSize.x) / (2 * scale));
                _centerBannerTop  = (int)((Screen.height - _centerBannerSize.y) / (2 * scale));
            }
            
            Debug.Log(string.Format("Center banner position ({0}, {1}), screen size ({2}, {3}), device {4}.", _centerBannerLeft, _centerBannerTop, Screen.width, Screen.height, SystemInfo.deviceModel));

            AATKitBinding.SetPlacementPosition(CenterBannerId, _centerBannerLeft, _centerBannerTop);
        }

        public void HideCenterBanner()
        {
            if (_isAATKitInitialized)
            {
                AATKitBinding.StopPlacementAutoReload(CenterBannerId);
                AATKitBinding.RemovePlacementFromView(CenterBannerId);
            }
            
            _isCenterBannerVisible = false;
        }
    
        public void InitializeInterstitial()
        {
            AATKitBinding.CreatePlacement(InterstitialId, AATKitBinding.PlacementSize.Fullscreen);

            // Reload starts right away, so an ad may already be loaded when ShowAATKitInterstitial
            // checks HasAdForPlacement.
            AATKitBinding.StartPlacementAutoReload(InterstitialId);
        }

        public void ShowAATKitInterstitial(Action finishCallback = null)
        {
            // Stored first, replacing any pending callback; if no ad can be shown it runs
            // synchronously, otherwise it waits for OnResumeAfterAd.
            _interstitialFinishCallback = finishCallback;

            if (GameState.IsAdsRemoved)
            {
                Debug.Log("AdNetworksManager. Can't show AATKit interstitial, ads is removed.");
                FinishInterstitialCallback();
            }
            else if (AATKitBinding.HasAdForPlacement(InterstitialId))
            {
                Debug.Log("AdNetworksManager. Show AATKit interstitial.");
                
                AATKitBinding.ShowPlacement(InterstitialId);
            }
            else
            {
                Debug.Log("AdNetworksManager. Can't show AATKit interstitial, no ad for placement.");
                
                FinishInterstitialCallback();
            }
        }

        private void FinishInterstitialCallback()
        {
            if (_interstitialFinishCallback != null)
            {
                _interstitialFinishCallback();
                _interstitialFinishCallback = null;
            }
        }

        // In unity must be registered to ios AATKitObject and android AATKitGameObject on "resume after ad" event
        public void OnResumeAfterAd(string placementName)
        {
            Debug.Log("AdNetworksManager. OnResumeAfterAd: " + placementName);

            // Finishes for the interstitial placement, or for any placement while a callback is
            // pending; InterstitialShown is published either way.
            if (placementName == InterstitialId || _interstitialFinishCallback != null)
            {
                FinishInterstitialCallback();
                MetagameEvents.InterstitialShown.Publish();
            }
        }

        public void DeactivateAds()
        {
            Debug.Log("AdNetwordsManager. Deactivate ads. Was initilized: " + _isAATKitInitialized);

            // Only acts when initialized; the flag is cleared after the hides so that their SDK
            // calls still run.
            if (_isAATKitInitialized)
            {
                HideTopBottomBanner();
                HideCenterBanner();
                _isAATKitInitialized = false;

                BannerState = BannerState.NoBanner;
                MetagameEvents.BannerRemoved.Publish();
            }
        }
        
        public void OnHaveAd(string placementName)
        {
            // Only loads for the top or bottom banner are announced.
            if (placementName == BannerId)
                MetagameEvents.BannerLoaded.Publish();
        }

        public void OnNoAd(string placementName)
        {
        }
        
        private void InitializeDisplaying()
        {
            // Every shown view triggers a visibility pass, and one more runs immediately.
            ViewsController.OnViewShow += _ => UpdateBannersVisibility();
            UpdateBannersVisibility();
        }

        /*
         
        ┏(-_-)┛┗(-_-┓)┛┏(-_-)┓┗(-_-)┛
         
        One-frame delay order ads displaying.

        Situation: level ended, interstitial showed on level camera, new game view opens after closing interstitial.
        LevelView update visibility order center on level camera, then new game view.
        LevelView update visibility order center on new game view, then level camera.

         */

        private void UpdateBannersVisibility()
        {
            StartCoroutine(UpdateBannersVisibilityCoroutine());
        }

        private IEnumerator UpdateBannersVisibilityCoroutine()
        {
            // Each step waits for the end of a frame, so the center banner, the top or bottom
            // banner and RemoveBannerPanel update in separate frames, in the order the note above
            // describes.
            yield return new WaitForEndOfFrame();

            bool isCenterBannerVisible = NewGameView.IsActive;
            UpdateCenterBannerVisibility(isCenterBannerVisible);

            yield return new WaitForEndOfFrame();

            // The top or bottom banner shows when NewGameView is hidden and LevelView is either
            // hidden or in Level mode.
            bool isTopBottomBannerVisible = !NewGameView.IsActive && (!LevelView.IsActive || LevelView.Mode == LevelView.LevelViewMode.Level);
            UpdateTopBottomBannerVisibility(isTopBottomBannerVisible);

            yield return new WaitForEndOfFrame();
            
            RemoveBannerPanel.RefreshButtons();
        }

        private void UpdateTopBottomBannerVisibility(bool isVisible)
        {
            if (isVisible)
            {
                // Showing is also skipped once ads are removed; hiding still goes ahead.
                if (!IsTopBottomBannerVisible && !GameState.IsAdsRemoved)
                    ShowTopBottomBanner();
            }
            else if (IsTopBottomBannerVisible)
            {
                HideTopBottomBanner();
            }
        }
        
        private void UpdateCenterBannerVisibility(bool isVisible)
        {
            if (isVisible)
            {
                // Same rule as the top or bottom banner: show only if hidden and ads are not
                // removed, and hide whenever it is visible.
                if (!_isCenterBannerVisible && !GameState.IsAdsRemoved)
                    ShowCenterBanner();
            }
            else if (_isCenterBannerVisible)
            {
                HideCenterBanner();
            }
        }
    }
}
