/*
 * Counts consecutive field-to-base plays and plays a sound sequence step for each one, publishing
 * the running count. A reveal from the remainder ends the combo and publishes its length and last
 * card position. A new level or an undo restarts the count silently. Sound sequences rotate
 * whenever one completes.
 */
using Assets.Scripts.Data;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.GameEvents;
using UnityEngine;

namespace Assets.Scripts.Managers
{
    public class PlayInARowComboManager : ManagerBase
    {
        private int _inARowAmount;
        private Vector3 _lastPlayedCardPosition;

        [Header("Card play sequences")]
        public SoundEffectsSequence[] CardPlaySequences;
        
        private int _currentCardPlaySequenceIndex;
        
        public SoundEffectsSequence CurrentCardPlaySequence => CardPlaySequences[_currentCardPlaySequenceIndex];  

        public void Awake()
        {
            this.Subscribe(MetagameEvents.NewLevelStarted, StartNewCombo);
            this.Subscribe(MetagameEvents.CardMovedFromFieldToBase, IncreaseCombo);
            this.Subscribe(MetagameEvents.CardMovedFromRemainderToBase, FinishCombo);
            this.Subscribe(MetagameEvents.Undo, StartNewCombo);

            // All sequences start reset. Later restarts reset only the current one.
            CardPlaySequences.ForEach(a => a.Reset());
        }
        
        private void StartNewCombo()
        {
            _inARowAmount = 0;
            CurrentCardPlaySequence.Reset();
        }

        private void IncreaseCombo()
        {
            // Recorded on every play, so the finish event reports where the last card landed.
            _lastPlayedCardPosition = VisualsContainer.GetCardPosition(LevelState.BaseTopCard);
            _inARowAmount++;

            // When Play reports the sequence complete, the next one is chosen, wrapping by modulo.
            // With 3 sequences, index 2 moves to 0.
            var isSequenceCompleted = CurrentCardPlaySequence.Play();
            if (isSequenceCompleted)
            {
                SelectNextCardPlaySequence();
            }

            MetagameEvents.PlayInARowComboUpdated.Publish(_inARowAmount);
        }

        private void FinishCombo()
        {
            // A combo of zero plays is not published, but the count and sequence are still reset.
            if (_inARowAmount > 0)
            {
                var eventArgs = new PlayInARowComboFinishedEventArgs();
                eventArgs.InARowAmount = _inARowAmount;
                eventArgs.LastPlayedCardPosition = _lastPlayedCardPosition;
                MetagameEvents.PlayInARowComboFinished.Publish(eventArgs);
            }

            StartNewCombo();
        }
        
        private void SelectNextCardPlaySequence()
        {
            _currentCardPlaySequenceIndex = (_currentCardPlaySequenceIndex + 1) % CardPlaySequences.Length;
        }
    }
}
