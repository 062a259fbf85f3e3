/*
 * Plays the game's music and sound effects on two AudioSources: one carries the looping background
 * track, the other plays one-shot effects. Awake wires game events to effects and applies the
 * stored mute and volume settings at once. It then starts a coroutine that plays the intro loop
 * for a set time before choosing between the level-map and in-game loops. The chosen background
 * effect is kept so that switches can skip repeats and volume changes can reapply its own volume
 * factor. Other code can call PlayGameWonSFX directly and wait on WaitForSFXFinish.
 */
using Assets.Plugins.EntityToPlayerPrefs;
using Assets.Scripts.Data;
using Assets.Scripts.Utils.GameEvents;
using Assets.Scripts.Utils.Views;
using System;
using System.Collections;
using UnityEngine;

namespace Assets.Scripts.Managers
{
    public class AudioManager : ManagerBase
    {
        private float _lastHudTime;
        /// <summary>
        /// The background track now assigned. It stays null until the startup coroutine first
        /// switches music, which UpdateVolumes checks for.
        /// </summary>
        private SoundEffect _currentBackgroundMusic;

        /// <summary>
        /// Plays the looping background music; its clip, volume and play state are set by
        /// SwitchToBackgroundMusic, UpdateMuteState and UpdateVolumes.
        /// </summary>
        public AudioSource BackgroundMusicAudioSource;
        /// <summary>
        /// Shared by all one-shot effects, so muting it or changing its volume affects every effect
        /// at once.
        /// </summary>
        public AudioSource SoundEffectsAudioSource;
        public ViewBase LevelsMapView;
        [Header("Background musics")]
        public float IntroLoopDuration;
        public SoundEffect IntroLoop;
        public SoundEffect InGameLoop;
        public SoundEffect LevelMapLoop;
        [Header("Sound effects")]
        public SoundEffect GameStart;
        public SoundEffect CardOnRemainderOpen;
        public SoundEffect CardCantBeMoved;
        public SoundEffect Undo;
        public SoundEffect GameWinSingle;
        public SoundEffect GameWinDouble;
        public SoundEffect GameWinTripple;
        public SoundEffect GameLost;
        [Header("Flower Grown")]
        public SoundEffect FlowerGrownSmall;
        public SoundEffect FlowerGrownMedium;
        public SoundEffect FlowerGrownBig;
        
        public void Awake()
        {
            this.Subscribe<SoundEffect>(MetagameEvents.CmdPlaySoundEffect, a => this.PlaySound(a));
            this.Subscribe<AudioClip>(MetagameEvents.CmdPlayAudioClip, (a) => this.PlaySound(a));
            this.Subscribe<AudioClip, float>(MetagameEvents.CmdPlayAudioClipWithVolume, (clip, volume) => this.PlaySound(clip, volume));
            this.Subscribe(MetagameEvents.LevelGenerated, () => this.PlaySound(this.GameStart));
            this.Subscribe(MetagameEvents.CardMovedFromRemainderToBase, () => this.PlaySound(this.CardOnRemainderOpen));
            this.Subscribe(MetagameEvents.Undo, () => this.PlaySound(this.Undo));
            this.Subscribe(MetagameEvents.CardFlipAndStay, () => this.PlaySound(this.CardCantBeMoved));
            this.Subscribe(MetagameEvents.NoMoreMovesDetected, () => this.PlaySound(this.GameLost));
            // Mute and volume are applied once right away, not only on change, so the stored
            // settings hold from the start. No background track is set yet, so UpdateVolumes uses
            // the plain music volume here.
            this.Subscribe<bool>(MetagameEvents.IsSoundEnabledChanged, _ => this.UpdateMuteState());
            this.UpdateMuteState();
            this.Subscribe(MetagameEvents.AudioVolumesChanged, this.UpdateVolumes);
            this.UpdateVolumes();
            this.Subscribe<Flower>(MetagameEvents.FlowerGrown, this.OnFlowerGrown);
            this.StartCoroutine(this.BackgroundLoopStartupCoroutine());
        }

        /// <summary>
        /// The show and hide handlers are attached only after the wait, so view changes during the
        /// intro do not cut it short. The track after the intro follows whichever view state holds
        /// at that moment.
        /// </summary>
        private IEnumerator BackgroundLoopStartupCoroutine()
        {
            this.SwitchToBackgroundMusic(this.IntroLoop);
            yield return new WaitForSeconds(this.IntroLoopDuration);
            this.SwitchToBackgroundMusic(this.LevelsMapView.IsActive ? this.LevelMapLoop : this.InGameLoop);
            this.LevelsMapView.OnShowEvent += _ => this.SwitchToBackgroundMusic(this.LevelMapLoop);
            this.LevelsMapView.OnHideEvent += _ => this.SwitchToBackgroundMusic(this.InGameLoop);
        }

        /// <summary>
        /// Does nothing when asked for the track already assigned, so repeated show or hide events
        /// do not restart it. Volume is the music setting times the effect's own factor, e.g. 0.5 ×
        /// 0.8 = 0.4.
        /// </summary>
        private void SwitchToBackgroundMusic(SoundEffect soundEffect)
        {
            if (_currentBackgroundMusic != soundEffect)
            {
                this._currentBackgroundMusic = soundEffect;
                this.BackgroundMusicAudioSource.clip = soundEffect.AudioClip;
                this.BackgroundMusicAudioSource.volume = GameState.MusicVolume * this._currentBackgroundMusic.Volume;
                this.BackgroundMusicAudioSource.Play();
            }
        }

        private void PlaySound(SoundEffect soundEffect)
        {
            SoundEffectsAudioSource.PlayOneShot(soundEffect.AudioClip, soundEffect.Volume);
        }

        private void PlaySound(AudioClip audioClip)
        {
            SoundEffectsAudioSource.PlayOneShot(audioClip);
        }

        private void PlaySound(AudioClip audioClip, float volume)
        {
            SoundEffectsAudioSource.PlayOneShot(audioClip, volume);
        }

        /// <summary>
        /// Both sources follow the single sound-enabled flag; the music source is also told to play
        /// whenever sound is on.
        /// </summary>
        private void UpdateMuteState()
        {
            BackgroundMusicAudioSource.mute = !GameState.IsSoundEnabled;
            if (GameState.IsSoundEnabled)
            {
                BackgroundMusicAudioSource.Play();
            }
            SoundEffectsAudioSource.mute = !GameState.IsSoundEnabled;
        }

        private void OnFlowerGrown(Flower flower)
        {
            // Any size other than the three handled throws, so a new flower size needs its own
            // case here.
            switch (flower.Size)
            {
                case FlowerSize.Small:
                    PlaySound(FlowerGrownSmall);
                    break;
                case FlowerSize.Medium:
                    PlaySound(FlowerGrownMedium);
                    break;
                case FlowerSize.Big:
                    PlaySound(FlowerGrownBig);
                    break;
                default:
                    throw new Exception("Not supported flower size: " + flower.Size);
            }
        }

        /// <summary>
        /// Only 1 and 2 pick their own clip; any other count, including 0, negatives and anything
        /// above 2, plays the triple-win effect.
        /// </summary>
        public void PlayGameWonSFX(int winsInARow)
        {
            if (winsInARow == 1)
                PlaySound(GameWinSingle);
            else if (winsInARow == 2)
                PlaySound(GameWinDouble);
            else
                PlaySound(GameWinTripple);
        }

        /// <summary>
        /// Yields one frame at a time until the effects source reports it is no longer playing; the
        /// caller runs it as a coroutine.
        /// </summary>
        public IEnumerator WaitForSFXFinish()
        {
            while (SoundEffectsAudioSource.isPlaying)
                yield return null;
        }

        /// <summary>
        /// Before any background track is chosen, the music source takes the bare music volume;
        /// afterwards it is the setting times the current track's factor, matching
        /// SwitchToBackgroundMusic.
        /// </summary>
        private void UpdateVolumes()
        {
            BackgroundMusicAudioSource.volume = _currentBackgroundMusic != null ? GameState.MusicVolume * _currentBackgroundMusic.Volume : GameState.MusicVolume;
            SoundEffectsAudioSource.volume = GameState.SoundsVolume;
        }
    }
}
