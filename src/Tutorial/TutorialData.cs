/*
 * Asset, creatable from the editor menu, that pairs a tutorial level with a level-state id and
 * three strings.
 */
using Assets.Scripts.Data;
using UnityEngine;

namespace Assets.Scripts.Tutorial
{
    [CreateAssetMenu]
    public class TutorialData : ScriptableObject
    {
        public LevelStructure TutorialLevelStructure;
        public string LevelStateDataId;
        public string Base;
        public string Remainder;
        public string Field;
    }
}
