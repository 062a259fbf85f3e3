/*
 * Flower reward asset whose IsUnlocked flag is persisted by PlayerPrefsMapper under Id, which is
 * Number as a string. Levels reference it as RewardFlower, and DataMigrator unlocks it for won
 * levels.
 */
using Assets.Plugins.EntityToPlayerPrefs;
using UnityEngine;

namespace Assets.Scripts.Data
{
    [CreateAssetMenu()]
    public class Flower : ScriptableObject
    {
        public int Number;

        public bool IsLockedOnStart;

        [PlayerPrefsField]
        public bool IsUnlocked { get; set; }

        public Sprite Image;

        public int AppearComboMin;
        public int AppearComboMax;
        public FlowerSize Size;
        public float ScaleForUnlockedImage = 1;

        [PlayerPrefsEntityId]
        public string Id
        {
            get { return Number.ToString(); }
        }
    }
}
