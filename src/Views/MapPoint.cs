/*
 * One button on the levels map, standing for five consecutive levels that start at
 * FirstLevelNumber. Levels is filled once from Static.Levels, by Awake or by the first
 * UpdateButtonInteractable call, whichever runs first. The button is disabled when all five levels
 * are locked. SetActive and SetNotActive swap the normal and selected images and retarget the
 * button's graphic.
 */
using System;
using System.Linq;
using Assets.Scripts.Data;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Views
{
    public class MapPoint : MonoBehaviour
    {
        public Button Button;
        public Image NormalImage;
        public GameObject SelectedImage;
        public Image SelectedImageYellow;
        public Image SelectedImageRed;
        public int FirstLevelNumber;

        public LevelStructure[] Levels { get; private set; }

        public void Awake()
        {
            InitializeLevels();
        }

        private void InitializeLevels()
        {
            // Guards against filling twice, since both Awake and UpdateButtonInteractable call
            // this.
            if (Levels != null)
            {
                return;
            }

            Levels = new LevelStructure[5];
            for (var i = 0; i < Levels.Length; i++)
            {
                // For example, FirstLevelNumber 6 gives levels 6 to 10. Single throws if any of
                // those numbers is missing or duplicated in Static.Levels.
                Levels[i] = Static.Levels.Single(a => a.Number == FirstLevelNumber + i);
            }
        }

        public void UpdateButtonInteractable()
        {
            InitializeLevels();

            // A single unlocked level among the five keeps the button clickable.
            var isAllLocked = Levels.All(a => LevelProgress.IsLocked(a.Number));
            Button.interactable = !isAllLocked;
        }

        public void OnClick()
        {
            MetagameEvents.MapPointClicked.Publish(this);
        }

        public void SetActive()
        {
            // Points the button's tinting at the red selected image while the point is active.
            Button.targetGraphic = SelectedImageRed;
            NormalImage.gameObject.SetActive(false);
            SelectedImage.SetActive(true);
        }

        public void SetNotActive()
        {
            Button.targetGraphic = NormalImage;
            NormalImage.gameObject.SetActive(true);
            SelectedImage.SetActive(false);
        }
    }
}
