/*
 * Runs a scripted tutorial on a stored level. StartTutorial loads the level from TutorialData,
 * locks input, subscribes to move and undo events, and starts a coroutine that shows the welcome
 * text and then applies the first TutorialStep. Each move or undo event stops the current blinking
 * at once, and its matching animation-finished event calls StartNextStep, which applies the next
 * step. Reaching the last step locks input and fades in the finish panel. Step flags are copied
 * into IsRemainderLocked and IsUndoLocked for other code to read, and FinishTutorial removes the
 * subscriptions and clears both flags.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Data;
using Assets.Scripts.Managers;
using Assets.Scripts.Utils.GameEvents;
using Assets.Scripts.Views;
using TweenPeaks.Tweens;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Tutorial
{
    public class TutorialManager : ManagerBase
    {
        public LevelView LevelView;
        public LevelGenerator LevelGenerator;
        public TutorialData TutorialData;
        public LevelStructure TutorialLevel;

        public TutorialStep[] Steps;
        public float WelcomeMessageLifetime;
        public float FinishStateAppearDuration;

        public float BlinkDuration;

        public GameObject Arrow;

        public GameObject Base;
        public GameObject Remainder;

        /// <summary>
        /// These layout accessors read LevelView.Layout on every access, so they follow whatever
        /// layout the view currently holds.
        /// </summary>
        public GameObject InputLocker
        {
            get { return LevelView.Layout.InputLocker; }
        }

        public Text TutorialLabel
        {
            get { return LevelView.Layout.TutorialLabel; }
        }

        public Text TipText
        {
            get { return LevelView.Layout.TipText; }
        }

        public GameObject FinishState
        {
            get { return LevelView.Layout.FinishState; }
        }

        public bool IsRemainderLocked { get; private set; }
        public bool IsUndoLocked { get; private set; }

        public bool WasStartedAsHelp { get; private set; }

        private int _currentStepIndex;
        /// <summary>
        /// Holds the cards that BlinkingCoroutine currently toggles; it is replaced whenever a new
        /// blinking set is chosen.
        /// </summary>
        private List<Card> _blinkingCards;

        public void StartTutorial(bool wasStartedAsHelp)
        {
            _blinkingCards = new List<Card>();
            WasStartedAsHelp = wasStartedAsHelp;
            LevelView.BasePanel.SetActive(true);
            // The same LevelStateDataId is used for InitializeNew and for the state record that
            // CreateLevelStateData builds.
            LevelState.InitializeNew(TutorialData.LevelStateDataId);
            var levelStateData = CreateLevelStateData();
            LevelGenerator.LoadStoredLevel(TutorialData.TutorialLevelStructure, levelStateData);

            MetagameEvents.LevelGenerated.Publish();

            // Locked through the welcome message: a move then would stop the first step's delay.
            InputLocker.SetActive(true);

            SubscribeToEvents();

            StartCoroutine(StartFirstStep());

            // The flag is set and saved when the tutorial starts, so it stays true even if the
            // tutorial is never finished.
            GameState.WasTutorialShown = true;
            GameState.Save();
        }

        private void SubscribeToEvents()
        {
            // Each pair works the same way: the move event stops blinking immediately, and the
            // animation-finished event advances to the next step.
            this.Subscribe(MetagameEvents.CardMovedFromFieldToBase, StopBlinking);
            this.Subscribe(MetagameEvents.CardMovedFromFieldToBaseAnimationFinished, StartNextStep);

            this.Subscribe(MetagameEvents.Undo, StopBlinking);
            this.Subscribe(MetagameEvents.UndoAnimationFinished, StartNextStep);

            this.Subscribe(MetagameEvents.CardMovedFromRemainderToBase, StopBlinking);
            this.Subscribe(MetagameEvents.CardMovedFromRemainderToBaseAnimationFinished, StartNextStep);
        }

        private void UnsubscribeFromEvents()
        {
            // UnSubscribe takes only the event, so each of the six subscriptions is removed by its
            // event alone.
            this.UnSubscribe(MetagameEvents.CardMovedFromFieldToBase);
            this.UnSubscribe(MetagameEvents.CardMovedFromFieldToBaseAnimationFinished);

            this.UnSubscribe(MetagameEvents.Undo);
            this.UnSubscribe(MetagameEvents.UndoAnimationFinished);

            this.UnSubscribe(MetagameEvents.CardMovedFromRemainderToBase);
            this.UnSubscribe(MetagameEvents.CardMovedFromRemainderToBaseAnimationFinished);
        }

        private LevelStateData CreateLevelStateData()
        {
            return new LevelStateData()
            {
                Id = TutorialData.LevelStateDataId,
                Base = TutorialData.Base,
                Remainder = TutorialData.Remainder,
                Field = TutorialData.Field,
                LastMove = LastMove.None,
                Flowers = ""
            };
        }

        private IEnumerator StartFirstStep()
        {
            FinishState.SetActive(false);
            Arrow.SetActive(false);
            _currentStepIndex = 0;
            TipText.text = Loc.TutorialWelcome;
            FadeOutText(TutorialLabel, WelcomeMessageLifetime, 0f);

            yield return new WaitForSeconds(WelcomeMessageLifetime);

            InputLocker.SetActive(false);
            // Steps must be non-empty, because index 0 is read without a check.
            StartStep(Steps[_currentStepIndex]);
        }

        private void StartStep(TutorialStep step)
        {
            TipText.text = Loc.Get(step.TipTerm);
            IsRemainderLocked = step.RemainderLocked;
            IsUndoLocked = step.UndoLocked;
            Arrow.SetActive(step.ShowArrow);
            // BlinkBase takes priority over BlinkRemainder, and either one overrides the step's
            // own BlinkingCards list.
            if (step.BlinkBase)
            {
                StartBaseCardsBlinking();
            }
            else if (step.BlinkRemainder)
            {
                StartRemainderCardsBlinking();
            }
            else
            {
                StartStepCardsBlinking(step);
            }
        }

        /// <summary>
        /// Each finished move or undo advances exactly one step. With 5 steps, the index is 0 after
        /// the welcome, and after four finished moves it is 4, which equals Length - 1, so the
        /// finish panel is scheduled. Steps needs an entry for every such event up to that point.
        /// </summary>
        private void StartNextStep()
        {
            _currentStepIndex++;
            StartStep(Steps[_currentStepIndex]);
            if (_currentStepIndex == Steps.Length - 1)
                StartCoroutine(ShowFinishState());
        }

        private IEnumerator ShowFinishState()
        {
            InputLocker.SetActive(true);
            // The delay is one card move time plus one card open time before the finish panel
            // fades in.
            yield return new WaitForSeconds(GameParameters.CardMoveAnimationTime + GameParameters.CardOpenAnimationTime);
            FadeInTween.Run(FinishState, FinishStateAppearDuration);
        }

        private void StartStepCardsBlinking(TutorialStep step)
        {
            // If the step lists no cards, no coroutine starts and the previous list is kept.
            if (step.BlinkingCards.Any())
            {
                // Selects every card from LevelState whose CardInfo appears in the step's list.
                _blinkingCards = LevelState.GetAllCards().Where(a => step.BlinkingCards.Contains(a.CardInfo)).ToList();
                StartCoroutine(BlinkingCoroutine());
            }
        }

        private void StartBaseCardsBlinking()
        {
            _blinkingCards = Base.GetComponentsInChildren<Card>().ToList();
            StartCoroutine(BlinkingCoroutine());
        }

        private void StartRemainderCardsBlinking()
        {
            _blinkingCards = Remainder.GetComponentsInChildren<Card>().ToList();
            StartCoroutine(BlinkingCoroutine());
        }

        /// <summary>
        /// The loop never ends by itself. It starts with a hidden phase, so one full cycle lasts
        /// twice BlinkDuration (for example 0.3 gives 0.6 s), and only StopAllCoroutines ends it.
        /// </summary>
        private IEnumerator BlinkingCoroutine()
        {
            while (true)
            {
                BlinkingCardsSetActive(false);
                yield return new WaitForSeconds(BlinkDuration);
                BlinkingCardsSetActive(true);
                yield return new WaitForSeconds(BlinkDuration);
            }
        }

        private void BlinkingCardsSetActive(bool isActive)
        {
            foreach (var card in _blinkingCards)
            {
                // Only the first child of each card is shown or hidden, so every blinking card
                // needs at least one child.
                card.transform.GetChild(0).gameObject.SetActive(isActive);
            }
        }

        private void StopBlinking()
        {
            // StopAllCoroutines ends every coroutine on this component, including a pending
            // StartFirstStep or ShowFinishState. Visibility is then restored so no card is left
            // hidden mid-blink.
            StopAllCoroutines();
            BlinkingCardsSetActive(true);
        }

        public void FinishTutorial()
        {
            UnsubscribeFromEvents();
            StopAllCoroutines();
            IsRemainderLocked = false;
            IsUndoLocked = false;
        }
    }
}
