/*
 * Drives the level map screen. It keeps the banner offset in line with banner creation and
 * removal, and when shown it selects the map point holding the current level. Selecting a point
 * marks it active, restarts its red-yellow blinking, rebinds the swipe manager and publishes the
 * current level's preview index. Tapping a level panel either starts or selects that level.
 */
using System;
using System.Collections;
using System.Linq;
using Assets.Scripts.Data;
using Assets.Scripts.Managers;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.GameEvents;
using Assets.Scripts.Utils.Views;
using static AATKitBinding;
using TweenPeaks;
using TweenPeaks.Tweens;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Views
{
    public class LevelsMapView : ViewBase
    {
        /// <summary>
        /// Set by SelectMapPoint. RefreshLevelPanels, OnLevelPanelSelected and the blink coroutine
        /// all read it, so a point must be selected before they run.
        /// </summary>
        MapPoint _selectedMapPoint;

        public MenuView MenuView;
        public LevelView LevelView;

        public LevelsMapLayout[] Layouts;
        public LevelsMapLayout Layout { get; private set; }

        public Sprite ActiveBorder;
        public Sprite NotActiveBorder;

        [Header("Blinking")]
        public Sprite SelectedRedCircle;
        public Sprite SelectedYellowCircle;
        public float MapPointBlinkDuration;

        public void Awake()
        {
            this.Subscribe<MapPoint>(MetagameEvents.MapPointClicked,
                a =>
                {
                    SelectMapPoint(a);
                });
            this.Subscribe<BannerAlignment, Vector2>(MetagameEvents.BannerCreated, (_1, _2) =>
            {
                UpdateBannerOffset();
            });
            this.Subscribe(MetagameEvents.BannerRemoved, UpdateBannerOffset);
            Layout = this.SelectLayout(Layouts);
            Layout.MapPoints.ForEach(a => a.UpdateButtonInteractable());
        }

        protected override void OnShow()
        {
            Layout.MapPoints.ForEach(a => a.UpdateButtonInteractable());
            UpdateBannerOffset();

            // Single throws unless exactly one map point lists the current level, so each level
            // must belong to one point.
            var mapPoint = Layout.MapPoints.Single(a => a.Levels.Any(level => level == GameState.CurrentLevel));
            SelectMapPoint(mapPoint);
        }

        void UpdateBannerOffset()
        {
            Layout.BannerOffset.SetPosY(ScreenParameters.LevelsPanelY.Get(ManagerBase.BannerState));
        }

        public void SelectMapPoint(MapPoint mapPoint)
        {
            Layout.MapPoints.ForEach(a => a.SetNotActive());
            _selectedMapPoint = mapPoint;
            _selectedMapPoint.SetActive();

            // Stopping all coroutines ends the previous point's endless blink loop before the new
            // one starts.
            StopAllCoroutines();
            StartCoroutine(MapPointBlinkingCoroutine());

            RefreshLevelPanels();
        }

        void RefreshLevelPanels()
        {
            Layout.LevelsSwipeManager.Bind(_selectedMapPoint, GameState.CurrentLevel);

            var activeIndex = -1;
            // Only the first five levels are scanned; if the current level is not among them, -1
            // is published as the preview index.
            for (var i = 0; i < 5; i++)
            {
                var level = _selectedMapPoint.Levels[i];
                var isActive = level == GameState.CurrentLevel;
                if (isActive)
                {
                    activeIndex = i;
                }
            }
            MetagameEvents.LevelPreviewSelected.Publish(activeIndex);
        }

        public void OnLevelPanelSelected(int index)
        {
            var levelStructure = _selectedMapPoint.Levels[index];
            // Taps on locked levels are ignored and publish nothing.
            if (LevelProgress.IsLocked(levelStructure.Number))
            {
                return;
            }
            MetagameEvents.LevelPanelSelected.Publish(levelStructure.Number);
            // A tap on the level that is already current starts it. For example, tapping index 2
            // while index 0 is current only selects index 2 and redraws; tapping index 2 again
            // starts it.
            if (GameState.CurrentLevel == levelStructure)
            {
                LevelView.Mode = Assets.Scripts.Views.LevelView.LevelViewMode.Level;
                MetagameEvents.CmdStartLevel.Publish();
                SwitchTo(LevelView);
            }
            else
            {
                GameState.SelectLevel(levelStructure);
                RefreshLevelPanels();
            }
        }

        public void OnBack()
        {
            SwitchTo(MenuView);
        }

        public override void OnBackKey()
        {
            OnBack();
        }
        
        IEnumerator MapPointBlinkingCoroutine()
        {
            // Both images are reset to opaque white before the loop, so a reselected point starts
            // from a known colour.
            _selectedMapPoint.SelectedImageRed.gameObject.BreakAll();
            _selectedMapPoint.SelectedImageRed.color = Color.white;
            _selectedMapPoint.SelectedImageYellow.gameObject.BreakAll();
            _selectedMapPoint.SelectedImageYellow.color = Color.white;

            // Runs until StopAllCoroutines ends it, alternating red-to-yellow and yellow-to-red
            // swaps that each last MapPointBlinkDuration.
            while (true)
            {
                yield return StartCoroutine(FadeSwapCoroutine(_selectedMapPoint.SelectedImageRed,
                    _selectedMapPoint.SelectedImageYellow, MapPointBlinkDuration));
                yield return StartCoroutine(FadeSwapCoroutine(_selectedMapPoint.SelectedImageYellow,
                    _selectedMapPoint.SelectedImageRed, MapPointBlinkDuration));
            }
        }

        IEnumerator FadeSwapCoroutine(Component fromItem, Component toItem, float duration)
        {
            var fadeOutTween = FadeOutTween.Run(fromItem.gameObject, duration);
            var fadeInTween = FadeInTween.Run(toItem.gameObject, duration);

            // Waits for both tweens, so the swap lasts as long as the slower one.
            while (fadeOutTween.IsRunning() || fadeInTween.IsRunning())
            {
                yield return null;
            }
        }
    }
}
