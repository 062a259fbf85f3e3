using System;
using System.Collections.Generic;

namespace Assets.Scripts.Data
{
    /// <summary>
    /// A card slot; parent and child ids link the cards that cover each other.
    /// </summary>
    [Serializable]
    public class LevelCard
    {
        public int Id;
        public float X;
        public float Y;
        public bool IsPeak;
        public List<int> ParentIds;
        public List<int> ChildrenIds;
    }
}
