/*
 * Lets the player drag the levels-map panel strip sideways to move between neighbouring map
 * points. Bind fills three panels: the current point, and the points whose first level is five
 * lower and five higher, placed left and right of centre. OnDrag moves Root with the pointer.
 * OnEndDrag chooses a target from the final drag delta and tweens Root to it. It then snaps Root
 * back to zero and, if a neighbour was chosen, passes that point to LevelsMapView.SelectMapPoint.
 */
using System;
using System.Linq;
using Assets.Scripts.Data;
using Assets.Scripts.Managers;
using Assets.Scripts.Utils;
using TweenPeaks.Tweens;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Assets.Scripts.Views
{
    public class LevelsSwipeManager : ManagerBase, IDragHandler, IEndDragHandler
    {
        private enum TargetPanel
        {
            Center,
            Previous,
            Next
        }

        /// <summary>
        /// These are null when no neighbour exists on that side. GetTargetPanel reads them to
        /// refuse swipes past the ends.
        /// </summary>
        private MapPoint _mapPoint;
        private MapPoint _previousMapPoint;
        private MapPoint _nextMapPoint;

        public LevelsMapView LevelsMapView;
        public LevelsMapLayout Layout;
        public LevelsPanel PreviousPanel, CenterPanel, NextPanel;
        public float FinishDuration;

        public RectTransform Root, PreviousPanelRect, NextPanelRect;

        public void Bind(MapPoint mapPoint, LevelStructure selectedLevel)
        {
            _mapPoint = mapPoint;
            // Each map point covers five levels, so neighbours are found by a first level ±5.
            // SingleOrDefault returns null at the ends of the map and throws if two points share
            // that number.
            _previousMapPoint = Layout.MapPoints.SingleOrDefault(a => a.FirstLevelNumber == mapPoint.FirstLevelNumber - 5);
            _nextMapPoint = Layout.MapPoints.SingleOrDefault(a => a.FirstLevelNumber == mapPoint.FirstLevelNumber + 5);
            CenterPanel.Bind(_mapPoint, selectedLevel);
            PreviousPanel.Bind(_previousMapPoint, selectedLevel);
            NextPanel.Bind(_nextMapPoint, selectedLevel);
            // The side panels sit one panel offset left and right of centre, and Root starts at
            // zero.
            PreviousPanelRect.SetPosX(-ScreenParameters.LevelsPanelOffsetInterpolited);
            NextPanelRect.SetPosX(ScreenParameters.LevelsPanelOffsetInterpolited);
        }

        public void OnDrag(PointerEventData eventData)
        {
            Root.SetPosX(GetPosX() + eventData.delta.x);
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            // Only the last drag event's delta decides the target, not the total distance dragged.
            // Positive means previous, negative means next, and near zero stays centred.
            var deltaX = eventData.delta.x;
            var targetPanel = GetTargetPanel(deltaX);
            var targetPosX = GetTargetPosX(targetPanel);
            ValueTween
                .Run(Root.gameObject, GetPosX(), targetPosX, FinishDuration, posX => Root.SetPosX(posX))
                .OnFinish(() =>
                {
                    // Root returns to zero after the tween.
                    Root.SetPosX(0);
                    if (targetPanel != TargetPanel.Center)
                    {
                        LevelsMapView.SelectMapPoint(targetPanel == TargetPanel.Next ? _nextMapPoint : _previousMapPoint);
                    }
                });
        }

        private TargetPanel GetTargetPanel(float deltaX)
        {
            if (Mathf.Approximately(deltaX, 0))
            {
                return TargetPanel.Center;
            }

            if (deltaX > 0)
            {
                // A swipe toward a missing neighbour bounces back to centre.
                return _previousMapPoint == null ? TargetPanel.Center : TargetPanel.Previous;
            }

            return _nextMapPoint == null ? TargetPanel.Center : TargetPanel.Next;
        }

        private float GetTargetPosX(TargetPanel targetPanel)
        {
            switch (targetPanel)
            {
                case TargetPanel.Center:
                    return 0;
                case TargetPanel.Next:
                    // The next panel sits at +offset, so Root must move to -offset to centre it.
                    // The previous panel works the mirror way.
                    return -ScreenParameters.LevelsPanelOffsetInterpolited;
                case TargetPanel.Previous:
                    return ScreenParameters.LevelsPanelOffsetInterpolited;
                default:
                    throw new Exception("Not supported target panel: " + targetPanel);
            }
        }

        private float GetPosX()
        {
            return Root.anchoredPosition.x;
        }
    }
}
