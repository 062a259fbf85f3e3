/*
 * Level asset holding the card layout, deck and base pile counts, base panel position, and
 * presentation data such as the preview, reward flower and language.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Data
{
    [CreateAssetMenu()]
    public class LevelStructure : ScriptableObject
    {
        [Header("Migrated fields")]
        public int Number;
        public int FullDecksAmount;
        public List<LevelCard> Cards;
        public Material Background;
        public float BasePanelX;
        public float BasePanelY;
        public int BaseCardsAmount;

        [Header("Additional fields")]
        public Sprite PreviewSprite;
        public Flower RewardFlower;
        public InARowPosition InARowPosition;
        public Language Language;
        public bool IgnoreBaseInFieldOffset;

        public LevelStructure()
        {
            Cards = new List<LevelCard>();
        }

        public int GetTotalCards()
        {
            // With 28 layout cards and BaseCardsAmount 24, the total is 52; with BaseCardsAmount 0
            // and two full decks, it is 104 and Cards is ignored.
            return BaseCardsAmount > 0 ? Cards.Count + BaseCardsAmount : FullDecksAmount * 52;
        }
    }
}
