/*
 * A ScriptableObject asset holding one tutorial step's settings, which TutorialManager.StartStep
 * reads to set the tip text, lock flags, arrow and blinking targets.
 */
using Assets.Scripts.Data;
using UnityEngine;

namespace Assets.Scripts.Tutorial
{
    [CreateAssetMenu]
    public class TutorialStep : ScriptableObject
    {
        public string TipTerm;
        public bool RemainderLocked;
        public bool UndoLocked;
        public CardInfo[] BlinkingCards;
        public bool ShowArrow;
        public bool BlinkBase;
        public bool BlinkRemainder;
    }
}
