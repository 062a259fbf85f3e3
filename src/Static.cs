/*
 * Lazily loads shared game data from Resources and the device locale, caching each value in a
 * static field on first access. Later reads return the cached object, so changes to the assets or
 * locale after that are not seen. The levels list substitutes, number by number, the level whose
 * language matches the device for the English one. Screen parameters come from ScreenManager, and
 * their per-level entries are indexed into a dictionary on the first lookup.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Data;
using Assets.Scripts.Managers;
using UnityEngine;

namespace Assets.Scripts
{
    public static class Static
    {
        static BuildState _buildState;
        public static BuildState BuildState
        {
            get
            {
                if (_buildState == null)
                {
                    // Single throws unless exactly one BuildState asset exists.
                    _buildState = Resources.LoadAll<BuildState>(string.Empty).Single();
                    Debug.Log(string.Format("Build State is loaded, buildTarget: {0}, buildMode: {1}", _buildState.ActiveBuildTarget, _buildState.ActiveBuildMode));
                }
                return _buildState;
            }
        }

        public static TargetPlatform Platform
        {
            get
            {
                return BuildState.ActiveBuildTarget.Platform;
            }
        }

        private static CardInfo[] _cardInfos;
        public static CardInfo[] CardInfos
        {
            get
            {
                // LoadAll returns an array, possibly empty, and the assignment inside ?? caches
                // it, so loading happens once.
                return _cardInfos ?? (_cardInfos = Resources.LoadAll<CardInfo>(string.Empty));
            }
        }

        private static GameParameters _gameParameters;
        public static GameParameters GameParameters
        {
            get
            {
                if (_gameParameters == null)
                {
                    _gameParameters = Resources.LoadAll<GameParameters>(string.Empty).Single();
                }
                return _gameParameters;
            }
        }

        private static List<LevelStructure> _levels;
        public static List<LevelStructure> Levels
        {
            get
            {
                if (_levels == null)
                {
                    var localizedLevels = Resources.LoadAll<LevelStructure>(string.Empty);
                    // English levels form the base list. A level in the device language replaces
                    // the English level of the same number and is appended at the end, so the list
                    // need not be in number order.
                    _levels = localizedLevels.Where(a => a.Language == Language.English).ToList();
                    foreach(var localizedLevel in localizedLevels.Where(a => a.Language != Language.English))
                    {
                        // Runs for every non-English level, whatever its language. Single throws
                        // unless exactly one English level has that number.
                        var englishLevel = _levels.Single(a => a.Number == localizedLevel.Number);
                        if(localizedLevel.Language == Language)
                        {
                            _levels.Remove(englishLevel);
                            _levels.Add(localizedLevel);
                        }
                    }
                }
                return _levels;
            }
        }

        private static Flower[] _flowers;
        public static Flower[] Flowers
        {
            get
            {
                if (_flowers == null)
                {
                    _flowers = Resources.LoadAll<Flower>(string.Empty);
                }
                return _flowers;
            }
        }

        public static LevelStructure GetLevel(int number)
        {
            return Levels.Single(a => a.Number == number);
        }

        public static LevelStructure GetNextLevel(LevelStructure currentLevel)
        {
            // Returns null when no level follows, for example after the last level.
            return Levels.SingleOrDefault(a => a.Number == currentLevel.Number + 1);
        }

        public static LevelStructure GetPreviousLevel(LevelStructure currentLevel)
        {
            return Levels.SingleOrDefault(a => a.Number == currentLevel.Number - 1);
        }

        private static string _languageId;

        public static string LanguageId
        {
            get
            {
                if (_languageId == null)
                {
                    _languageId = PreciseLocale.GetLanguageID();
                    // _languageId is set before LanguageId is read here, so the nested read
                    // returns the cached value.
                    Debug.Log("Device language Id: " + LanguageId);
                }
                return _languageId;
            }
        }
        
        public static Language Language
        {
            get
            {
                if (_language == null)
                {
                    // Reads the locale directly rather than through LanguageId, and maps it with
                    // EnumUtils.GetLanguage.
                    string languageId = PreciseLocale.GetLanguageID();
                    _language = EnumUtils.GetLanguage(languageId);
                    Debug.Log("Device language: " + _language);
                }
                return _language.Value;
            }
        }
        
        private static ScreenParameters _screenParameters;
        public static ScreenParameters ScreenParameters
        {
            get
            {
                if (_screenParameters == null)
                {
                    _screenParameters = ScreenManager.CreateScreenParameters();
                }
                return _screenParameters;
            }
        }

        /// <summary>
        /// Built once from ScreenParameters.LevelParameters. Add throws if two entries name the
        /// same level, and the indexer throws KeyNotFoundException for a level with no entry.
        /// </summary>
        static Dictionary<LevelStructure, LevelParameters> _levelParametersDic;
        public static LevelParameters GetLevelParameters(LevelStructure level)
        {
            if (_levelParametersDic == null)
            {
                _levelParametersDic = new Dictionary<LevelStructure, LevelParameters>();
                foreach (var levelParameter in ScreenParameters.LevelParameters)
                {
                    _levelParametersDic.Add(levelParameter.Level, levelParameter);
                }
            }
            return _levelParametersDic[level];
        }

        /// <summary>
        /// Nullable, so the getter can tell "not read yet" apart from every enum value.
        /// </summary>
        static Language? _language;
    }
}
