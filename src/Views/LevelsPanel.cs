/*
 * Fills five level slots from a map point. Each slot gets a preview, a localized number, a border
 * marking the selected level and a locked overlay. Win and loss counts show only on the selected
 * slot, and a null map point hides the whole panel.
 */
using Assets.Scripts.Data;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Views
{
    public class LevelsPanel : MonoBehaviour
    {
        public LevelsMapView LevelsMapView;

        public Image[] PreviewImages;
        public Image[] PreviewBorders;
        public Text[] LevelNumbers;
        public GameObject[] LockedStates; 
        public Text[] LevelStatistics;

        public void Bind(MapPoint mapPoint, LevelStructure selectedLevel)
        {
            gameObject.SetActive(mapPoint != null);
            if (mapPoint == null)
            {
                return;
            }

            // The map point and every slot array must hold at least five entries.
            for (var i = 0; i < 5; i++)
            {
                var level = mapPoint.Levels[i];
                var isSelected = level == selectedLevel;

                PreviewImages[i].sprite = level.PreviewSprite;
                LevelNumbers[i].text = string.Format("{0} {1}", Loc.Level, level.Number);
                // Border sprites come from LevelsMapView, so that reference must be set.
                PreviewBorders[i].sprite = isSelected ? LevelsMapView.ActiveBorder : LevelsMapView.NotActiveBorder;

                LockedStates[i].SetActive(LevelProgress.IsLocked(level.Number));
                LevelStatistics[i].gameObject.SetActive(isSelected);
                if (isSelected)
                {
                    var levelProgress = LevelProgress.Get(level.Number);
                    // With 3 wins and 1 loss, this reads as the won label, then 3/, then the lost
                    // label, then 1.
                    LevelStatistics[i].text = string.Format("{0} {1}/{2} {3}", 
                        Loc.Won, levelProgress.WinAmount, Loc.Lost, levelProgress.LostAmount);
                }
            }
        }
    }
}
