/*
 * Asset that plays its clips in order, one per Play call, by publishing metagame audio commands,
 * and wraps back to the first clip after the last one.
 */
using UnityEngine;

namespace Assets.Scripts.Data
{
    [CreateAssetMenu()]
    public class SoundEffectsSequence : ScriptableObject
    {
        private int _nextClipIndex = 0;

        public AudioClip[] AudioClips;

        [Range(0, 1)]
        public float Volume;

        /// <returns>True if Sequence Audio Clips play to an end</returns>
        public bool Play()
        {
            bool isSequenceDone = false;

            // Indices 0 and 1 are published without a volume; from index 2 on, the asset's Volume
            // is sent with the clip.
            if (_nextClipIndex < 2)
            {
                MetagameEvents.CmdPlayAudioClip.Publish(AudioClips[_nextClipIndex]);
            }
            else
            {
                MetagameEvents.CmdPlayAudioClipWithVolume.Publish(AudioClips[_nextClipIndex], Volume);
            }
            

            _nextClipIndex++;

            // With 3 clips, the calls play indices 0, 1 and 2, and the third call returns true and
            // resets the index to 0. An empty AudioClips array throws on the first Play.
            if( _nextClipIndex == AudioClips.Length)
            {
                _nextClipIndex = 0;
                isSequenceDone = true;
            }

            return isSequenceDone;
        }

        public void Reset()
        {
            _nextClipIndex = 0;
        }
    }
}
