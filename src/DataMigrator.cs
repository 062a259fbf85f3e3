/*
 * Imports an older save file once, on iOS only. If data.xml exists in the persistent data path and
 * GameState says it was not migrated, the import reads the last played level and per-level win and
 * loss counts from the XML, then unlocks reward flowers for won levels. It finally marks migration
 * done, tutorial shown and ads removed, and saves GameState. MigrateUnlockedFlowers must run after
 * MigrateOldData, because it reads the win counts that step writes into LevelProgress.
 */
using System.IO;
using System.Linq;
using System.Xml;
using Assets.Plugins.EntityToPlayerPrefs;
using Assets.Scripts.Data;
using UnityEngine;

namespace Assets.Scripts
{
    public class DataMigrator
    {   
        public DataMigrator()
        {
        }

        private GameState GameState
        {
            get { return GameState.Get(); }
        }

        public void Migrate()
        {            
            // On every other platform, Migrate does nothing.
            if (Static.BuildState.ActiveBuildTarget.Platform == TargetPlatform.iOS)
            {
                if (HasDataFile())
                {
                    if (GameState.WasOldDataMigrated)
                    {
                        Debug.Log("DataMigrator. Device has old data file. Was migrated before.");
                    }
                    else
                    {
                        Debug.Log("DataMigrator. Device has old data file. Starting migration.");
                        MigrateOldData();
                        MigrateUnlockedFlowers();
                        // The flags are set only after both steps and written by one Save, so if
                        // parsing throws first, WasOldDataMigrated stays false and the next launch
                        // tries again.
                        GameState.WasOldDataMigrated = true;
                        GameState.WasTutorialShown = true;
                        GameState.IsAdsRemoved = true;
                        GameState.Save();
                    }
                }
                else
                {
                    Debug.Log("DataMigrator. Device doesn't have old data file.");
                }    
            }            
        }

	    private bool HasDataFile()
        {
            var dataPath = GetDataPath();
            Debug.Log("DataMigrator. Data Path: " + dataPath);
            return File.Exists(dataPath);
        }

        private static string GetDataPath()
        {            
            return Path.Combine(Application.persistentDataPath, "data.xml");
        }

        private void MigrateOldData()
        {
            var xml = File.ReadAllText(GetDataPath());

            var reader = new XmlTextReader(new StringReader(xml));
            // With a null resolver, the reader does not fetch external resources the document
            // refers to.
            reader.XmlResolver = null;
            while (reader.Read())
            {
                // Name matches both the start and the end tag of header; an end tag has no
                // attributes, so GetAttribute returns null and the empty check skips it.
                if (reader.Name == "header")
                {
                    var lastPlayedLevelNumberAttr = reader.GetAttribute("lastPlayedLevel");
                    if (!string.IsNullOrEmpty(lastPlayedLevelNumberAttr))
                    {
                        Debug.Log("DataMigrator. Parsing 'lastPlayedLevel' attribute:" + lastPlayedLevelNumberAttr);
                        var lastPlayedLevelNumber = int.Parse(reader.GetAttribute("lastPlayedLevel"));
                        GameState.SelectLevelFromOldDataMigration(lastPlayedLevelNumber);
                    }
                }

                // The element check keeps the closing tag of level from being parsed as another
                // level.
                if (reader.Name == "level" && reader.NodeType == XmlNodeType.Element)
                {
                    // int.Parse throws if any of the three attributes is missing or not numeric,
                    // which aborts the whole migration.
                    var levelNumber = int.Parse(reader.GetAttribute("number"));
                    var timesLost = int.Parse(reader.GetAttribute("timesLost"));
                    var timesWon = int.Parse(reader.GetAttribute("timesWon"));

                    Debug.Log(string.Format("Level number:{0}, won:{1}, lost:{2}.", levelNumber, timesWon, timesLost));
                    // A level number that is not in Static.Levels throws inside LevelProgress.Get.
                    LevelProgress levelProgress = LevelProgress.Get(levelNumber);
                    levelProgress.WinAmount = timesWon;
                    levelProgress.LostAmount = timesLost;
                    levelProgress.Save();
                }
            }
        }

        private void MigrateUnlockedFlowers()
        {
            // Reads the LevelProgress cache, which MigrateOldData has already filled and updated
            // with the imported wins.
            var levelsWithFlowerReward = Static.Levels.Where(a => a.RewardFlower != null);
            foreach (var level in levelsWithFlowerReward)
            {
                var progress = LevelProgress.Get(level.Number);
                if (progress.WinAmount > 0)
                {
                    level.RewardFlower.IsUnlocked = true;
                    PlayerPrefsMapper.Save(level.RewardFlower);
                }
            }
        }
    }
}
