/*
 * Base class for the managers. It gives shortcuts to global build, screen and game settings, plus
 * one LevelState that every subclass shares through a static field. That state is created on first
 * read and takes the VisualsContainer of whichever manager reads it first. The class also fades UI
 * Text together with its Shadow effects.
 */
using System.Collections.Generic;
using Assets.Scripts.Data;
using TweenPeaks.Tweens;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Utils;

namespace Assets.Scripts.Managers
{
    public abstract class ManagerBase : MonoBehaviour
    {
        private static LevelState _levelState;
        
        /// <summary>
        /// Per-instance cache of each Text's Shadow components, filled the first time that Text is
        /// faded. Outline derives from Shadow in Unity UI, so outlines are included.
        /// </summary>
        private Dictionary<Text, UnityEngine.UI.Shadow[]> _textEffectsMap = new Dictionary<Text, UnityEngine.UI.Shadow[]>();
        
        protected BuildTarget Target => Static.BuildState.ActiveBuildTarget;

        protected BuildMode BuildMode => Static.BuildState.ActiveBuildMode;

        protected TargetPlatform Platform => Target.Platform;

        protected GameParameters GameParameters => Static.GameParameters;

        protected VisualsContainer VisualsContainer => Assets.Scripts.VisualsContainer.Instance;

        protected GameState GameState => Assets.Scripts.Data.GameState.Get();

        /// <summary>
        /// Takes the first two characters of the language id. Substring throws if the id is shorter
        /// than that.
        /// </summary>
        protected string LanguageIdShort => Static.LanguageId.Substring(0, 2);

        protected ScreenParameters ScreenParameters => Static.ScreenParameters;

        public LevelState LevelState
        {
            get
            {
                // Lazy creation. Because the field is static, all managers see the same instance.
                if (_levelState == null)
                {
                    _levelState = new LevelState();
                    _levelState.VisualsContainer = VisualsContainer;
                }

                return _levelState;
            }
        }

        protected static BannerState BannerState { get; set; }

        protected void FadeOutText(Text text, float fadeOutTime, float delay = 0f)
        {
            text.gameObject.SetActive(true);
            
            text.gameObject.BreakAll<ValueTween>();
            
            // Resets text and effects to fully opaque first, so the fade starts from full
            // visibility even if an earlier fade left them transparent.
            SetAlphaToInARowEffects(text, 1f);
            
            var valueTween = ValueTween.Run(text.gameObject, 1, 0, fadeOutTime, (alpha) =>
            {
                SetAlphaToInARowEffects(text, alpha);
            });

            // A delay is applied only when it is not approximately zero.
            if (!Mathf.Approximately(delay, 0))
            {
                valueTween.SetDelay(delay);
            }
        }
        
        private void SetAlphaToInARowEffects(Text text, float alpha)
        {
            if (!_textEffectsMap.ContainsKey(text))
            {
                _textEffectsMap.Add(text, text.GetComponents<UnityEngine.UI.Shadow>());
            }

            var effects = _textEffectsMap[text];
            text.color = text.color.SetA(alpha);
            effects.ForEach(o => o.effectColor = o.effectColor.SetA(alpha));
        }
    }
}
