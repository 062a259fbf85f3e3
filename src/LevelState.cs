/*
 * Holds a level's live card piles and moves cards between them, writing itself to a LevelStateData
 * after each player move. Cards are registered by id in _cards when added to the field or
 * remainder. MoveToBase and RevealRemainderTopCard move a card onto the base pile, record
 * LastMove, publish an event and save. The *Instant variants make the same move without any of
 * those side effects. The two undo methods move the base top card back and reset LastMove, so only
 * the latest move can be undone.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Plugins.EntityToPlayerPrefs;
using Assets.Scripts.Data;
using UnityEngine;

namespace Assets.Scripts
{
    public class LevelState
    {
        /// <summary>
        /// Scene roots that card transforms are reparented under when a card changes pile.
        /// </summary>
        public VisualsContainer VisualsContainer;

        /// <summary>
        /// Replaced by LoadData, so later Save and AddFlower calls write to the loaded record.
        /// </summary>
        private LevelStateData Data { get; set; }
        public List<Card> FieldCards { get; private set; }
        public List<Card> BaseCards { get; private set; }
        public List<Card> RemainderCards { get; private set; }
        
        /// <summary>
        /// Every added card by Id; moves between piles do not change it, so GetCard and GetAllCards
        /// still find cards on any pile.
        /// </summary>
        private Dictionary<int, Card> _cards = new Dictionary<int, Card>();

        public LevelState()
        {
            Data = new LevelStateData();
            FieldCards = new List<Card>();
            BaseCards = new List<Card>();
            RemainderCards = new List<Card>();
        }

        /// <summary>
        /// The last list element is the top; Last throws if the pile is empty.
        /// </summary>
        public Card BaseTopCard
        {
            get { return BaseCards.Last(); }
        }
        
        public Card RemainderTopCard
        {
            get { return RemainderCards.Last(); }
        }

        public LastMove LastMove { get; set; }

        /// <summary>
        /// Only Id is set on Data; Flowers and the old card strings remain until ClearData or the
        /// next Save.
        /// </summary>
        public void InitializeNew(string id)
        {
            Data.Id = id;
            _cards.Clear();
            FieldCards.Clear();
            BaseCards.Clear();
            RemainderCards.Clear();
            LastMove = LastMove.None;
        }
        
        public void AddCardToField(Card card)
        {
            card.Place = CardPlace.Field;
            // Dictionary.Add throws if a card with the same Id is already registered.
            _cards.Add(card.Id, card);
            FieldCards.Add(card);
        }

        public void AddCardToRemainder(Card card)
        {
            card.Place = CardPlace.Remainder;
            _cards.Add(card.Id, card);
            RemainderCards.Add(card);
        }

        public Card GetCard(int cardId)
        {
            return _cards[cardId];
        }

        public void MoveToBaseInstant(Card card)
        {
            FieldCards.Remove(card);
            BaseCards.Add(card);
            card.Place = CardPlace.Base;
            // Unlinks the card in both directions, so none of its Children keep it in their
            // Parents list.
            card.Children.ForEach(a => a.Parents.Remove(card));
            card.Children.Clear();
            card.transform.SetParent(VisualsContainer.BaseRoot);
        }

        /// <summary>
        /// The move runs before Save, so the saved strings and LastMove reflect the new piles.
        /// </summary>
        public void MoveToBase(Card card)
        {
            MoveToBaseInstant(card);
            LastMove = LastMove.FromField;
            MetagameEvents.CardMovedFromFieldToBase.Publish();
            Save();
        }

        public void DoUndoToField()
        {
            // Reverses MoveToBaseInstant for the base top card: it goes back to the field and its
            // links are rebuilt from LevelCard.ParentIds, each of which must be a registered card
            // id.
            Card topCard = BaseTopCard;
            FieldCards.Add(topCard);
            topCard.Place = CardPlace.Field;
            topCard.transform.SetParent(VisualsContainer.FieldCardsRoot);
            
            foreach (int parentId in topCard.LevelCard.ParentIds)
            {
                var parentCard = GetCard(parentId);
                topCard.Children.Add(parentCard);
                parentCard.Parents.Add(topCard);
            }
            
            BaseCards.Remove(topCard);
            LastMove = LastMove.None;
            Save();
        }

        public void RevealRemainderTopCardInstant()
        {
            // After the Add, RemainderTopCard still names the same card, so the Remove takes that
            // card; afterwards BaseTopCard is it.
            BaseCards.Add(RemainderTopCard);
            RemainderCards.Remove(RemainderTopCard);
            BaseTopCard.Place = CardPlace.Base;
            BaseTopCard.transform.SetParent(VisualsContainer.BaseRoot);
        }

        public void RevealRemainderTopCard()
        {
            RevealRemainderTopCardInstant();
            LastMove = LastMove.FromRemainder;
            MetagameEvents.CardMovedFromRemainderToBase.Publish();
            Save();
        }

        public void DoUndoToReminder()
        {
            // Every line re-reads BaseTopCard; adding to RemainderCards before removing from
            // BaseCards keeps it naming the same card until the removal.
            BaseTopCard.Place = CardPlace.Remainder;
            BaseTopCard.transform.SetParent(VisualsContainer.RemainderRoot);
            RemainderCards.Add(BaseTopCard);
            BaseCards.Remove(BaseTopCard);
            LastMove = LastMove.None;
            Save();
        }

        /// <summary>
        /// Depth grows with pile position: with BaseDZ 0.1 the card at index 2 gets z 0.2; a card
        /// not on the base pile gets index -1.
        /// </summary>
        public float GetCardZOnBase(Card card)
        {
            int index = BaseCards.IndexOf(card);
            return index * Static.GameParameters.BaseDZ;
        }

        /// <summary>
        /// Needs at least two base cards, so an undo always leaves one card on the base pile, plus
        /// a recorded move.
        /// </summary>
        public bool CanDoUndo()
        {
            return BaseCards.Count > 1 && LastMove != LastMove.None;
        }

        public void Save()
        {
            Data.Fill(this);
            Data.Save();
        }

        /// <summary>
        /// Checks the store for the key GetId derives from the structure, independent of the
        /// current Data.
        /// </summary>
        public bool Exists(LevelStructure levelStructure)
        {
            return PlayerPrefsMapper.Exists<LevelStateData>(LevelStateData.GetId(levelStructure));
        }

        public void DeleteData()
        {
            PlayerPrefsMapper.Delete(Data);
        }

        public LevelStateData LoadData(LevelStructure levelStructure)
        {
            Data = PlayerPrefsMapper.Load<LevelStateData>(LevelStateData.GetId(levelStructure));
            return Data;
        }

        public void ClearData()
        {
            Data.Clear();
        }

        public List<Card> GetAllCards()
        {
            return _cards.Values.ToList();
        }

        /// <summary>
        /// Saves without Fill, so the card strings are written as they were last filled.
        /// </summary>
        public void AddFlower(Flower flower, float x, float y)
        {
            Data.AddFlower(flower, x, y);
            Data.Save();
        }
    }
}
