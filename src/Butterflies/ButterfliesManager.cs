/*
 * Spawns and drives decorative butterflies in three places: the menu, the levels map and the level
 * itself. Awake wires game events and the menu's show event to handlers, so nothing happens until
 * those fire. Butterflies spawned during a level, for a peak card or for a play-in-a-row combo, go
 * into one list and are destroyed together when a new level is generated. Menu and map butterflies
 * are existing scene objects that are only re-initialized and shown or hidden.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Data;
using Assets.Scripts.Managers;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.GameEvents;
using Assets.Scripts.Utils.Views;
using Assets.Scripts.Views;
using UnityEngine;

namespace Assets.Scripts.Butterflies
{
    public class ButterfliesManager : ManagerBase
    {
        /// <summary>
        /// Prefabs picked at random for every butterfly spawned during a level.
        /// </summary>
        public Butterfly[] ButterflyPrefabs;

        [Header("Menu")]
        public MenuView MenuView;
        public List<Butterfly> MenuButterflies;
        public Transform[] MenuLayoutRoots;
        public RectTransform MenuRoot;

        [Header("Map")]
        public LevelsMapView LevelsMapView;
        public Transform MapRoot;
        public List<FlyingCircleBehaviour> MapButterflies;
        
        [Header("Level")]
        public LevelView LevelView;
        public Transform LevelRoot;
        public SoundEffect ButterflyInGameEffect1;
        public SoundEffect ButterflyInGameEffect2;
        public RectTransform LeftSpawnRect;
        public RectTransform RightSpawnRect;

        /// <summary>
        /// Butterflies created at runtime for the current level; both spawn paths add here so
        /// ClearLevelButterflies can destroy them all.
        /// </summary>
        private List<Butterfly> _levelButterflies = new List<Butterfly>();

        public void Awake()
        {
            this.Subscribe(MetagameEvents.LevelGenerated, ClearLevelButterflies);
            this.Subscribe(MetagameEvents.CardMovedFromFieldToBase, OnCardMoved);
            this.Subscribe(MetagameEvents.LevelPreviewSelected, InitializeMapButterflies);
            this.Subscribe(MetagameEvents.PlayInARowComboUpdated, OnPlayInARowComboUpdated);
            MenuView.OnShowEvent += OnMenuShow;
        }

        private void OnMenuShow(ViewBase viewBase)
        {
            // Single throws unless exactly one layout root is active, so exactly one layout
            // variant must be active in the hierarchy when the menu shows. Reparenting happens
            // first so GetScreenRect reads the root's rect in its new place.
            MenuRoot.SetParent(MenuLayoutRoots.Single(a => a.gameObject.activeInHierarchy));
            MenuButterflies.ForEach(a=>a.InitializeForMenu(GetScreenRect()));
        }

        /// <summary>
        /// Grows the menu root's world rect by 10% around its centre, e.g. 100 by 50 centred at
        /// (0,0) becomes 110 by 55 still centred at (0,0), so butterflies can range slightly past
        /// the visible area.
        /// </summary>
        private Rect GetScreenRect()
        {
            Rect rect = MenuRoot.GetWorldRect();
            var center = rect.center;
            rect.size *= 1.1f;
            rect.center = center;
            return rect;
        }

        private void ClearLevelButterflies()
        {
            // Stops this manager's coroutines before the butterflies are destroyed.
            StopAllCoroutines();
            foreach (var butterfly in _levelButterflies)
            {
                Destroy(butterfly.gameObject);
            }
            _levelButterflies.Clear();
        }

        private void OnCardMoved()
        {
            var card = LevelState.BaseTopCard;
            // Only a peak card reaching the base spawns a butterfly, which starts at that card's
            // screen-space position.
            if (card.LevelCard.IsPeak)
            {
                SpawnButterflyOnField(card);
            }
        }

        private void SpawnButterflyOnField(Card card)
        {
            var butterfly = Instantiate(RandomUtil.NextItem(ButterflyPrefabs));
            butterfly.transform.SetParent(LevelRoot);
            
            var position = Camera.main.WorldToScreenPoint(card.transform.position);
            butterfly.InitializeForLevel(GetScreenRect(), position);
            _levelButterflies.Add(butterfly);
            ButterflyInGameEffect1.Play();
        }

        private void InitializeMapButterflies(int activeIndex)
        {
            // Every map butterfly is hidden first, so a negative index leaves the map with none.
            MapButterflies.ForEach(a => a.gameObject.SetActive(false));
            if (activeIndex >= 0)
            {
                // A random subset of ButterfliesAmount is shown, yet all of them, hidden ones
                // included, are set to circle the preview image at the selected index.
                RandomUtil.Take(MapButterflies, GameParameters.ButterfliesAmount).ForEach(a => a.gameObject.SetActive(true));
                MapButterflies.ForEach(a =>
                {
                    a.InitializeRandom(LevelsMapView.Layout.LevelsSwipeManager.CenterPanel.PreviewImages[activeIndex].transform);
                });
            }
        }

        private void OnPlayInARowComboUpdated(int inARowAmount)
        {
            // Spawns on each multiple of ComboButterflyAppearCombo: with 3 that is counts 3, 6 and
            // 9, and a count of 0 also passes the test.
            if (inARowAmount % GameParameters.ComboButterflyAppearCombo == 0)
            {
                var butterfly = Instantiate(RandomUtil.NextItem(ButterflyPrefabs));
                butterfly.transform.SetParent(LevelRoot);
                _levelButterflies.Add(butterfly);

                // Starts at a random point inside either the left or the right spawn rect; it is
                // already in the level list, so the next generated level clears it.
                var spawnRect = RandomUtil.Next(LeftSpawnRect, RightSpawnRect);
                var position = RandomUtil.NextInside(spawnRect.GetWorldRect());

                butterfly.InitializeForLevelCombo(GetScreenRect(), position);
                ButterflyInGameEffect2.Play();
            }
        }
    }
}
