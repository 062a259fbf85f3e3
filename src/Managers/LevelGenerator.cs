/*
 * Builds a level's cards into the shared LevelState and sets up how the level looks, either by
 * dealing new random card faces or by restoring a saved game. Both public entry points first call
 * InitializeLevelStructure, which removes the old cards, creates field and remainder cards, links
 * the field cards to each other and computes their depth. Card faces are applied next, and
 * ResetVisualState then places the cards, background and base panel and scales the field.
 * LoadStoredLevel also replays the saved base pile through LevelState's instant moves before the
 * visual reset, and restores LastMove at the very end.
 */
using Assets.Scripts.Data;
using Assets.Scripts.Utils;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets.Scripts.Managers
{
    public class LevelGenerator : ManagerBase
    {
        public CardsLocalizator CardsLocalizator;
        public Card CardPrefab;
        public MeshRenderer Background;
        public Transform AllCardsRoot;
        public VisualsContainer VisualsContainer;

        private List<CardInfo> _fullDeckCards;

        private void InitializeLevelStructure(LevelStructure levelStructure)
        {
            // Runs before any new card is created. GetComponentsInChildren with true also collects
            // inactive cards.
            DestroyLastLevelCards();
            
            InstantiateCards(levelStructure);

            // Hierarchy filling looks cards up by id, so every card must already exist. Depth
            // filling reads the Children lists built here, so it has to come after.
            FillHierarchy(levelStructure);
            FillDepthLevel();
        }
        
        public void InitializeNewLevel(LevelStructure levelStructure)
        {
            InitializeLevelStructure(levelStructure);
            
            FillByRandomCards();
            
            ResetVisualState(levelStructure);
        }

        public void LoadStoredLevel(LevelStructure levelStructure, LevelStateData levelStateData)
        {
            InitializeLevelStructure(levelStructure);
            
            FillByStoredCardsState(levelStateData);
            
            // Replays the saved base pile in stored order. A field card moves straight to the
            // base. For a remainder card, RevealRemainderTopCardInstant reveals whatever card is
            // on top of the remainder, not the card with this id.
            foreach (var id in levelStateData.GetBaseCardsIds())
            {
                var card = LevelState.GetCard(id);
                if (card.Place == CardPlace.Field)
                {
                    LevelState.MoveToBaseInstant(card);
                }
                else if (card.Place == CardPlace.Remainder)
                {
                    LevelState.RevealRemainderTopCardInstant();
                }
            }
            
            foreach (var card in LevelState.BaseCards)
            {
                // After the replay, each base card is shown face up at x,y zero with its stack
                // depth as z.
                card.OpenNow();
                
                card.transform.localPosition = new Vector3(0, 0, LevelState.GetCardZOnBase(card));
            }
            
            ResetVisualState(levelStructure);
            
            // Assigned last, so the stored value is what remains after the replay and the visual
            // reset.
            LevelState.LastMove = levelStateData.LastMove;
        }
        
        private void DestroyLastLevelCards()
        {
            var cards = AllCardsRoot.GetComponentsInChildren<Card>(true);
            foreach (var card in cards)
            {
                Destroy(card.gameObject);
            }
        }
        
        private void InstantiateCards(LevelStructure levelStructure)
        {
            // Candidate ids are 1 through the total. Field ids are removed and the rest become
            // remainder cards in ascending order. For example, a total of 52 with 28 field ids
            // leaves 24 remainder cards.
            var remainderCardsIds = Enumerable.Range(1, levelStructure.GetTotalCards()).ToList();
            
            foreach (var levelCard in levelStructure.Cards)
            {
                var card = InstantiateCard(levelCard, levelCard.Id, VisualsContainer.FieldCardsRoot);
                LevelState.AddCardToField(card);
                
                remainderCardsIds.Remove(card.Id);
            }

            foreach (var cardId in remainderCardsIds)
            {
                // Remainder cards have no LevelCard, only an id.
                var card = InstantiateCard(null, cardId, VisualsContainer.RemainderRoot);
                LevelState.AddCardToRemainder(card);
            }
        }

        private Card InstantiateCard(LevelCard levelCard, int id, Transform parent)
        {
            var card = Instantiate(CardPrefab);
            card.LevelCard = levelCard;
            card.Id = id;
            card.transform.SetParent(parent);
            card.transform.localPosition = Vector3.zero;
            card.transform.localScale = Vector3.one * Static.ScreenParameters.CardScale;
            return card;
        }
        
        private void FillHierarchy(LevelStructure levelStructure)
        {
            foreach (var levelCard in levelStructure.Cards)
            {
                var card = LevelState.GetCard(levelCard.Id);
                
                // Parents is filled from the level card's ChildrenIds, and Children from its
                // ParentIds.
                card.Parents = new List<Card>();
                foreach (var id in levelCard.ChildrenIds)
                {
                    card.Parents.Add(LevelState.GetCard(id));
                }
                
                card.Children = new List<Card>();
                foreach (var id in levelCard.ParentIds)
                {
                    card.Children.Add(LevelState.GetCard(id));
                }
            }
        }
        
        private void FillDepthLevel()
        {
            foreach (var card in LevelState.FieldCards)
            {
                FillDepthLevel(card);
            }
        }

        /// <summary>
        /// A depth of 0 means not yet computed, so each card is resolved once. A card with no
        /// Children gets 1, and any other card gets one more than its deepest child. Example: A has
        /// children B (no children) and C, and C has child D. Then B and D are 1, C is 2 and A is
        /// 3. Only field cards get a depth.
        /// </summary>
        private void FillDepthLevel(Card card)
        {
            if (card.DepthLevel != 0)
            {
                return;
            }
            
            if (card.Children.Count == 0)
            {
                card.DepthLevel = 1;
                return;
            }

            var maxChildDepthLevel = 0;
            foreach (var child in card.Children)
            {
                if (child.DepthLevel == 0)
                {
                    FillDepthLevel(child);
                }
                
                maxChildDepthLevel = Mathf.Max(maxChildDepthLevel, child.DepthLevel);
            }

            card.DepthLevel = maxChildDepthLevel + 1;
        }

        /// <summary>
        /// Starts from one unshuffled copy of every CardInfo and adds slices of freshly shuffled
        /// packs until there is one info per card. The whole list is then shuffled. With 52 infos
        /// and 60 cards, 8 extra come from a new pack. With 30 cards, only the first 30 of the
        /// shuffled 52 are used.
        /// </summary>
        private void FillByRandomCards()
        {
            var levelCards = LevelState.GetAllCards();
            
            var randomCards = new List<CardInfo>(Static.CardInfos);
            while (randomCards.Count < levelCards.Count)
            {
                var newPack = new List<CardInfo>(Static.CardInfos);
                newPack.Shuffle();
                randomCards.AddRange(newPack.Take(levelCards.Count - randomCards.Count));
            }
            
            randomCards.Shuffle();

            for (var i = 0; i < levelCards.Count; i++)
            {
                levelCards[i].ApplyCardInfo(randomCards[i]);
            }
        }

        private void FillByStoredCardsState(LevelStateData levelStateData)
        {
            // Only cards whose ids appear in the stored mapping get a face.
            var cardIdCardInfoMapping = levelStateData.GetCardIdToCardInfoMapping();
            foreach (var cardId in cardIdCardInfoMapping.Keys)
            {
                var card = LevelState.GetCard(cardId);
                var cardInfo = cardIdCardInfoMapping[cardId];
                card.ApplyCardInfo(cardInfo);
            }
        }

        private void ResetVisualState(LevelStructure levelStructure)
        {
            // Single throws unless exactly one parameter entry matches this level structure.
            var levelParameters = Static.ScreenParameters.LevelParameters.Single(a => a.Level == levelStructure);
            
            //Cards position
            foreach (var card in LevelState.FieldCards)
            {
                // Only top cards start face up. Every other field card is closed.
                if (card.IsTop)
                {
                    card.OpenNow();
                }
                else
                {
                    card.CloseNow();
                }
                
                card.transform.localPosition = VisualsContainer.GetCardPosition(card, levelParameters);
            }
            
            //Background
            Background.sharedMaterial = levelStructure.Background;
            
            //Base panel
            VisualsContainer.BasePanel.SetLocalXY(VisualsContainer.GetFieldPosition(levelStructure.BasePanelX, levelStructure.BasePanelY) + levelParameters.Offset);
            
            // Remainder cards are closed and stacked with z rising by 0.1 per card: 0, 0.1, 0.2
            // and so on.
            var zPos = 0f;
            foreach (var card in LevelState.RemainderCards)
            {
                card.CloseNow();
                card.transform.SetLocalZ(zPos);
                zPos += 0.1f;
            }
            
            // Scales every card under the root by the level's field scale.
            AllCardsRoot.localScale = Vector3.one * levelParameters.FieldScale;
            
            CardsLocalizator.LocalizeAll();
        }
    }
}
