/*
 * Turns card clicks into game moves on the shared LevelState. Awake subscribes to new-level and
 * card-click events. A click is dispatched by where the card lies: field cards move to the base,
 * remainder clicks reveal the next card, and base clicks undo. Each move updates LevelState first
 * and then animates. It also schedules opening newly uncovered cards and, after configured delays,
 * publishes no-more-moves or win events. TryNextSolveStep and TryNextCheatStep make moves without
 * a click.
 */
using System;
using Assets.Scripts.Data;
using Assets.Scripts.Managers;
using Assets.Scripts.Tutorial;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.GameEvents;
using TweenPeaks.Tweens;
using System.Linq;

namespace Assets.Scripts.Managers
{
    public class ManualSolver : ManagerBase
    {
        public TutorialManager TutorialManager;
        
        public void Awake()
        {
            // At each level start one remainder card is revealed, so the base has a top card to
            // compare ranks against.
            this.Subscribe(MetagameEvents.NewLevelStarted, RevealCardFromRemainderToBase);
            this.Subscribe<Card>(MetagameEvents.CardClicked, OnCardClicked);
        }

        private void OnCardClicked(Card card)
        {
            switch (card.Place)
            {
                case CardPlace.Field:
                    // Clicks on closed field cards do nothing.
                    if (card.IsOpened)
                    {
                        if (CanMoveFromFieldToBase(card))
                        {
                            MoveFromFieldToBase(card);
                        }
                        else
                        {
                            // The card is open but not playable, so it flips in place and
                            // CardFlipAndStay is published.
                            card.PlayFlipAnimation();

                            MetagameEvents.CardFlipAndStay.Publish();
                        }
                    }
                    break;
                
                case CardPlace.Remainder:
                    // While the tutorial locks the remainder or undo, those clicks are ignored.
                    if (TutorialManager.IsRemainderLocked)
                    {
                        return;
                    }
                    
                    RevealCardFromRemainderToBase();
                    break;
                
                case CardPlace.Base:
                    if (TutorialManager.IsUndoLocked)
                    {
                        return;
                    }
                    
                    if (LevelState.CanDoUndo())
                    {
                        DoUndo();
                    }
                    break;
                
                default:
                    throw new Exception("Not supported card place: " + card.Place);
            }
        }
        
        private bool CanMoveFromFieldToBase(Card card)
        {
            // A card is playable only if it lies on the field, is a top card and its rank is
            // adjacent to the base top card's rank.
            return card.Place == CardPlace.Field && card.IsTop && card.CardInfo.Rank.IsAdjacent(LevelState.BaseTopCard.CardInfo.Rank);
        }

        private void MoveFromFieldToBase(Card card)
        {
            // State changes before the animation, so GetCardZOnBase gives the card's new stack
            // position.
            LevelState.MoveToBase(card);
            card.PlayMoveFromFieldToBaseAnimation(LevelState.GetCardZOnBase(card));
            
            // Uncovered cards open after a delay, but the end-of-game checks below run at once on
            // the updated state.
            this.Invoke(() => OpenTopCards(), GameParameters.DelayBeforeOpenTopCards);
            if (IsNoMoreMovesState())
            {
                this.Invoke(() => RaiseNoMoreMovesDetectedEvent(), GameParameters.NoMoreMovesDetectionDelay);
            }

            // When the field is empty, IsNoMoreMovesState returns false, so a single move never
            // raises both events.
            var isWinState = LevelState.FieldCards.Count == 0;
            if (isWinState)
            {
                this.Invoke(() => RaiseWinStateDetectedEvent(), GameParameters.WinStateDetectionDelay);
            }
        }

        private void RevealCardFromRemainderToBase()
        {
            // Read before the reveal so the card that was moved is the one animated.
            var card = LevelState.RemainderTopCard;

            LevelState.RevealRemainderTopCard();
            
            var cardZOnBase = LevelState.GetCardZOnBase(card);
            card.PlayRevealFromRemainderAnimation(cardZOnBase);

            if (IsNoMoreMovesState())
            {
                this.Invoke(() => RaiseNoMoreMovesDetectedEvent(), GameParameters.NoMoreMovesDetectionDelay);
            }
        }

        private void OpenTopCards()
        {
            var topCards = LevelState.FieldCards.Where(a => a.IsClosed && a.IsTop).ToList();
            foreach (var topCard in topCards)
            {
                topCard.PlayOpenTopCardAnimation();
            }
        }
        
        /// <summary>
        /// Moves are exhausted only when the remainder is empty, the field still has cards and no
        /// field card is playable.
        /// </summary>
        private bool IsNoMoreMovesState()
        {
            var remainderContainsCards = LevelState.RemainderCards.Count > 0;
            if (remainderContainsCards)
            {
                return false;
            }

            var isNoRemainingFieldCards = LevelState.FieldCards.Count == 0;
            if (isNoRemainingFieldCards)
            {
                return false;
            }

            var hasFieldCards = LevelState.FieldCards.Any(a => CanMoveFromFieldToBase(a));
            if (hasFieldCards)
            {
                return false;
            }

            return true;
        }

        private void RaiseNoMoreMovesDetectedEvent()
        {
            MetagameEvents.NoMoreMovesDetected.Publish();
        }
        
        private void RaiseWinStateDetectedEvent()
        {
            MetagameEvents.WinStateDetected.Publish();
        }

        private void DoUndo()
        {
            var baseTopCard = LevelState.BaseTopCard;

            switch (LevelState.LastMove)
            {
                case LastMove.FromRemainder:
                    LevelState.DoUndoToReminder();
                    baseTopCard.PlayUndoToRemainderAnimation();
                    break;

                case LastMove.FromField:
                    LevelState.DoUndoToField();

                    // The return to the field waits only when the undone card has open children to
                    // close. Those children are closed below.
                    var hasOpenChildren = baseTopCard.Children.Any(a => a.IsOpened);
                    var undoDelay = hasOpenChildren ? GameParameters.PauseBeforeUndoToField : 0;
                    StartCoroutine(baseTopCard.PlayUndoFromBaseToFieldAnimation(VisualsContainer.GetCardPosition(baseTopCard), undoDelay));

                    foreach (var child in baseTopCard.Children)
                    {
                        if (child.IsOpened)
                        {
                            child.PlayCloseAnimation();
                        }
                    }
                    break;

                default:
                    throw new Exception("Can't do under for last move: " + LevelState.LastMove);
            }

            MetagameEvents.Undo.Publish();
        }

        public void TryNextSolveStep()
        {
            // The solver plays the playable card with the most Children. If none exists, it
            // reveals from the remainder, and when both fail it does nothing.
            var nextMoveCards = LevelState.FieldCards.Where(a => CanMoveFromFieldToBase(a)).OrderByDescending(a => a.Children.Count);
            if (nextMoveCards.Any())
            {
                MoveFromFieldToBase(nextMoveCards.First());
            }
            else if (LevelState.RemainderCards.Any())
            {
                RevealCardFromRemainderToBase();
            }
        }

        public void TryNextCheatStep()
        {
            // Moves the first open field card without any rank check.
            var openedCards = LevelState.FieldCards.Where(a => a.IsOpened);
            if (openedCards.Any())
            {
                MoveFromFieldToBase(openedCards.First());
            }
        }
    }
}
