/*
 * Stores a level's card layout and placed flowers as plain strings through PlayerPrefsMapper,
 * under the key held in Id. Fill turns LevelState's base, remainder and field lists into
 * comma-separated "cardId_cardInfoId" tokens. GetCardIdToCardInfoMapping and GetBaseCardsIds parse
 * these tokens back, resolving each CardInfo by id from Static.CardInfos. Flowers grows by one
 * "id,x,y;" record per AddFlower and is read back by GetStoredFlowerPositions. Clear resets only
 * the flower list.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Assets.Plugins.EntityToPlayerPrefs;
using Assets.Scripts.Data;
using Assets.Scripts.Managers;
using UnityEngine;

namespace Assets.Scripts
{
    public class LevelStateData
    {
        /// <summary>
        /// Key the mapper stores this record under; GetId derives it from a LevelStructure.
        /// </summary>
        [PlayerPrefsEntityId]
        public string Id;

        [PlayerPrefsField]
        public string Base;
        
        [PlayerPrefsField]
        public string Remainder;

        [PlayerPrefsField]
        public string Field;
        
        [PlayerPrefsField]
        public LastMove LastMove;

        [PlayerPrefsField]
        public string Flowers;
              
        /// <summary>
        /// Only Flowers is reset; the card strings and LastMove keep their values until the next
        /// Fill.
        /// </summary>
        public void Clear()
        {
            Flowers = string.Empty;
        }

        /// <summary>
        /// Overwrites the three card strings and LastMove from the live state; Flowers is left as
        /// is, so placed flowers outlive card moves.
        /// </summary>
        public void Fill(LevelState levelState)
        {
            Base = CardsToString(levelState.BaseCards);
            Remainder = CardsToString(levelState.RemainderCards);
            Field = CardsToString(levelState.FieldCards);
            LastMove = levelState.LastMove;
        }

        public static string GetId(LevelStructure levelStructure)
        {
            string id = levelStructure.Number.ToString();

            // English levels keep the bare number as the key, for example "14", while other
            // languages are suffixed, for example "14-German", so each language keeps its own save.
            if (levelStructure.Language != Language.English)
                id = id + "-" + levelStructure.Language;
            
            return id;
        }

        /// <summary>
        /// Joins tokens with commas and no trailing separator, e.g. cards with Id 3 and 7 give
        /// "3_x,7_y"; an empty list gives an empty string.
        /// </summary>
        private string CardsToString(List<Card> cards)
        {
            string comma = string.Empty;
            string result = string.Empty;
            
            foreach (Card card in cards)
            {
                string cardState = GetCardState(card);
                result = result + comma + cardState;
                comma = ",";
            }

            return result;
        }

        private string GetCardState(Card card)
        {
            // GetIdCardInfoPair splits on this underscore and reads part 0 as the card id and part
            // 1 as the CardInfo id.
            return string.Format("{0}_{1}", card.Id, card.CardInfo.Id);
        }

        public void Save()
        {
            PlayerPrefsMapper.Save(this);
        }

        /// <summary>
        /// Merges all three piles into one map; Dictionary.Add throws if the same card id appears
        /// in more than one pile string.
        /// </summary>
        public Dictionary<int, CardInfo> GetCardIdToCardInfoMapping()
        {
            Dictionary<int, CardInfo> result = new Dictionary<int, CardInfo>();
            
            AddCardsStateToMapping(Base, result);
            AddCardsStateToMapping(Remainder, result);
            AddCardsStateToMapping(Field, result);

            return result;
        }

        private void AddCardsStateToMapping(string stateString, Dictionary<int, CardInfo> mapping)
        {
            // A null or empty pile string adds nothing, so an empty pile is just skipped.
            if (string.IsNullOrEmpty(stateString))
                return;
            
            string[] cardStrings = stateString.Split(',');

            foreach (string cardString in cardStrings)
            {
                KeyValuePair<int, CardInfo> pair = GetIdCardInfoPair(cardString);
                mapping.Add(pair.Key, pair.Value);
            }
        }

        private KeyValuePair<int, CardInfo> GetIdCardInfoPair(string cardString)
        {
            string[] tempString = cardString.Split('_');
            // int.Parse throws on a non-numeric id, and Single throws unless exactly one CardInfo
            // has the stored id.
            int id = int.Parse(tempString[0]);
            string cardInfoId = tempString[1];
            CardInfo cardInfo = Static.CardInfos.Single(a => a.Id == cardInfoId);

            return new KeyValuePair<int, CardInfo>(id, cardInfo);
        }

        public List<int> GetBaseCardsIds()
        {
            List<int> result = new List<int>();
            // Ids come back in the order Fill wrote them, which is the base pile order with the
            // top card last.
            string[] cardStrings = Base.Split(',');

            foreach (string cardString in cardStrings)
            {
                KeyValuePair<int, CardInfo> pair = GetIdCardInfoPair(cardString);
                result.Add(pair.Key);
            }

            return result;
        }

        /// <summary>
        /// Appends one record per call with a trailing semicolon, formatted with invariant culture
        /// so the decimal separator is always '.'; e.g. flower "r" at x 3.5, y 12.25 adds
        /// "r,03.50,12.25;". This does not persist; LevelState.AddFlower calls Save afterwards.
        /// </summary>
        public void AddFlower(Flower flower, float x, float y)
        {
            Flowers += string.Format(CultureInfo.InvariantCulture, "{0},{1:00.00},{2:00.00};", 
                flower.Id, x, y);
        }

        public List<FlowerPosition> GetStoredFlowerPositions()
        {
            var result = new List<FlowerPosition>();

            if (!string.IsNullOrEmpty(Flowers))
            {
                // RemoveEmptyEntries drops the empty piece that follows the final semicolon.
                string[] storedFlowerIds = Flowers.Split(new char[] {';'}, System.StringSplitOptions.RemoveEmptyEntries);

                foreach (var storedFlowerId in storedFlowerIds)
                {
                    string[] storedFlowerData = storedFlowerId.Split(',');
                    string id = storedFlowerData[0];
                    // Single throws if the stored id matches no flower or more than one.
                    var flower = Static.Flowers.Single(a => a.Id == id);
                    float x = float.Parse(storedFlowerData[1], CultureInfo.InvariantCulture);
                    float y = float.Parse(storedFlowerData[2], CultureInfo.InvariantCulture);
                    result.Add(new FlowerPosition(flower, x, y));
                }
            }

            return result;
        }
    }
    
    /// <summary>
    /// Read-only pairing of a flower with the coordinates it was stored at.
    /// </summary>
    public class FlowerPosition
    {
        public FlowerPosition(Flower flower, float x, float y)
        {
            Flower = flower;
            X = x;
            Y = y;
        }
        
        public Flower Flower { get; private set; }
        public float X { get; private set; }
        public float Y { get; private set; }
    }
}
