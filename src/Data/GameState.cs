/*
 * Lazily created singleton holding player settings and progress, with each [PlayerPrefsField]
 * property loaded and saved by PlayerPrefsMapper. Get sets defaults before loading, so stored
 * values override them, while a first launch keeps sound on, both volumes at 1 and level 1.
 * CurrentLevel is looked up from CurrentLevelNumber in Static.Levels.
 */
using System.Linq;
using Assets.Plugins.EntityToPlayerPrefs;
using UnityEngine;

namespace Assets.Scripts.Data
{
	public class GameState
	{
		private static GameState _instance;

		public LevelStructure CurrentLevel { get; private set; }

		[PlayerPrefsField]
		public bool IsSoundEnabled { get; set; }
	    [PlayerPrefsField]
	    public float MusicVolume { get; set; }
        [PlayerPrefsField]
        public float SoundsVolume { get; set; }
	    [PlayerPrefsField]
		public bool IsAdsRemoved { get; set; }
        [PlayerPrefsField]
        public int WinsInARow { get; set; }
        [PlayerPrefsField]
        public int CurrentLevelNumber { get; set; }
        [PlayerPrefsField]
        public bool WasOldDataMigrated { get; set; }
        [PlayerPrefsField]        
        public bool WasTutorialShown { get; set; }

        public static GameState Get()
		{
            if (_instance == null)
			{
                var state = new GameState();
				state.IsSoundEnabled = true;
				state.MusicVolume = 1;
				state.SoundsVolume = 1;
				state.CurrentLevelNumber = 1;

				PlayerPrefsMapper.Load(state);

				// Single throws if no level, or more than one, has the stored number, for instance
				// a saved number past the end of the level list.
				state.CurrentLevel =
					Static.Levels.Single(a => a.Number == state.CurrentLevelNumber);

				_instance = state;
			}

			return _instance;
		}

		public void SetSoundEnabled(bool isSoundEnabled)
		{
			IsSoundEnabled = isSoundEnabled;

			Save();

			MetagameEvents.IsSoundEnabledChanged.Publish(IsSoundEnabled);
		}

		public void Save()
		{
			PlayerPrefsMapper.Save(this);
		}

		public void SelectLevel(LevelStructure level)
		{
			CurrentLevel = level;
			CurrentLevelNumber = level.Number;
			PlayerPrefsMapper.Save(this);			
		}

		public void SelectNextLevel()
		{
			// On the last level, SingleOrDefault finds nothing and returns null, so the current
			// level stays selected.
			var nextLevel =
				Static.Levels.SingleOrDefault(a => a.Number == CurrentLevel.Number + 1);

			if (nextLevel != null)
			{
				SelectLevel(nextLevel);
			}
		}

        /// <summary>
        /// Unlike SelectLevel, this does not save; DataMigrator.Migrate saves the state once after
        /// all migration steps.
        /// </summary>
        public void SelectLevelFromOldDataMigration(int levelNumber)
        {
            CurrentLevel =
                Static.Levels.Single(a => a.Number == levelNumber);
            CurrentLevelNumber = levelNumber;
        }
	}
}
