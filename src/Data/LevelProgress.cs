/*
 * Per-level win and loss counts persisted by PlayerPrefsMapper and keyed by level number. The
 * first Get creates and loads one entry for every level in Static.Levels into a static dictionary,
 * and later calls reuse that cache. A level counts as unlocked if it is level 1 or the level
 * before it has at least one win.
 */
using System.Collections.Generic;
using Assets.Plugins.EntityToPlayerPrefs;

namespace Assets.Scripts.Data
{
	public class LevelProgress
	{
		private static Dictionary<int, LevelProgress> _levelsProgress;

        public LevelStructure LevelStructure { get; set; }

		[PlayerPrefsEntityId]
		public string Id
		{
			get { return LevelStructure.Number.ToString(); }
		}

		[PlayerPrefsField]
		public int WinAmount { get; set; }

	    [PlayerPrefsField]
	    public int LostAmount { get; set; }

		public void Save()
		{
			PlayerPrefsMapper.Save(this);
		}

		public static LevelProgress Get(int number)
		{
			if (_levelsProgress == null)
			{
				LoadLevelsProgress();
			}

			// The dictionary indexer throws KeyNotFoundException for a number that is not in
			// Static.Levels.
			return _levelsProgress[number];
		}

		private static void LoadLevelsProgress()
		{
            _levelsProgress = new Dictionary<int, LevelProgress>();

            foreach (var level in Static.Levels)
			{
				var levelProgress = new LevelProgress();
                levelProgress.LevelStructure = level;

				PlayerPrefsMapper.Load(levelProgress);
                // Add throws if two levels share a number.
                _levelsProgress.Add(level.Number, levelProgress);
			}
		}

		public static bool IsUnlocked(int number)
		{
			// Level 4 unlocks once Get(3).WinAmount is above 0; for level 1, the short-circuit
			// skips the lookup entirely.
			return number == 1 || Get(number - 1).WinAmount > 0;
		}

		public static bool IsLocked(int number)
		{
			return !IsUnlocked(number);
		}
	}
}
