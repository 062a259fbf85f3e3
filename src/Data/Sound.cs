using System;
using Assets.Scripts.Utils;
using UnityEngine;

namespace Assets.Scripts.Data
{
    /// <summary>
    /// Stored as integers; append new members rather than reordering them.
    /// </summary>
    public enum SoundEffectType
    {
        Single, Multiple
    }

    public enum SoundEffectSelectionType
    {
        Random, Sequential
    }

    /// <summary>
    /// One clip, or one of several chosen at random or in sequence, played at its own volume.
    /// </summary>
    [CreateAssetMenu()]
    public class SoundEffect : ScriptableObject
    {
        private int _nextClipIndex;

        public SoundEffectType Type;
        public SoundEffectSelectionType SelectionType;
        public AudioClip Clip;
        public AudioClip[] Clips;

        [Range(0, 1)]
        public float Volume = 1;

        /// <summary>
        /// Each read of a Multiple effect picks the next clip.
        /// </summary>
        public AudioClip AudioClip
        {
            get
            {
                if (Type == SoundEffectType.Single)
                {
                    return Clip;
                }

                if (SelectionType == SoundEffectSelectionType.Random)
                {
                    return RandomUtil.NextItem(Clips);
                }

                var clip = Clips[_nextClipIndex];
                _nextClipIndex = (_nextClipIndex + 1) % Clips.Length;
                return clip;
            }
        }

        public void Play()
        {
            MetagameEvents.CmdPlaySoundEffect.Publish(this);
        }
    }
}
