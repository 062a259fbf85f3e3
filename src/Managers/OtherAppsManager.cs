/*
 * Keeps a list of other-app entries for the current platform and language. The list is first
 * parsed from a bundled TextAsset in Awake, then replaced by a downloaded file when that download
 * succeeds. GetNextItem steps through the list in a loop. CycleIsPassed becomes true when the list
 * wraps or is empty, and StartNewCycle clears it again unless the list is empty.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets.Scripts.Managers
{
    public class OtherAppsManager : ManagerBase
    {
        private List<OtherAppItem> _otherAppItems;
        private int _nextOtherAppItemIndex;

        public TextAsset OtherAppsData;
        
        public bool CycleIsPassed { get; private set; }

        public bool HasAnyItems => _otherAppItems.Any();

        public void Awake()
        {
            _otherAppItems = ParseOtherAppItems(OtherAppsData.text);
            
            StartCoroutine(LoadOtherAppsFileCoroutine());
        }

        private System.Collections.IEnumerator LoadOtherAppsFileCoroutine()
        {
            Debug.Log("OtherAppsManager. Load other apps file by url: " + GameParameters.OtherAppsUrl);

            var www = new WWW(GameParameters.OtherAppsUrl);
            
            yield return www;

            if (www.error == null)
            {
                _otherAppItems = ParseOtherAppItems(www.text);
                // The index restarts because the new list may be shorter than the old one.
                _nextOtherAppItemIndex = 0;
            }
            else
            {
                Debug.Log("OtherAppsManager. Other apps file loading error: " + www.error);
            }
        }

        private I2.Loc.SimpleJSON.JSONNode GetPlatformNode(I2.Loc.SimpleJSON.JSONNode jsonRoot)
        {
            // Only Android and iOS have nodes, so parsing throws on any other platform.
            switch (Platform)
            {
                case TargetPlatform.Android:
                    return jsonRoot["android"];

                case TargetPlatform.iOS:
                    return jsonRoot["ios"];
                
                default :
                    throw new global::System.Exception("Not supported platform: " + Platform);
            }
        }

        private List<OtherAppItem> ParseOtherAppItems(string json)
        {
            Debug.Log("OtherAppsManager. Parse other apps json.");

            var result = new List<OtherAppItem>();
            
            var jsonRoot = I2.Loc.SimpleJSON.JSON.Parse(json);
            var platformNode = GetPlatformNode(jsonRoot);
            // Uses the two-letter language key. If that key holds no array, the list stays empty.
            var languageNode = platformNode[LanguageIdShort].AsArray;
            if (languageNode != null)
            {
                foreach (I2.Loc.SimpleJSON.JSONNode node in languageNode)
                {
                    result.Add(new OtherAppItem()
                    {
                        Id = node["id"],
                        Title = node["title"],
                        Description = node["description"],
                        IconUrl = node["icon_url"]
                    });
                }
            }
            
            // An empty list counts as an already finished cycle.
            CycleIsPassed = !result.Any();
            
            Debug.Log("OtherAppsManager. Items are parsed, count: " + result.Count);

            return result;
        }

        public OtherAppItem GetNextItem()
        {
            // There is no bounds check, so an empty list throws here. With 3 items it returns
            // indexes 0, 1 and 2, then wraps to 0 and sets CycleIsPassed after the third.
            var item = _otherAppItems[_nextOtherAppItemIndex];

            _nextOtherAppItemIndex++;
            
            if (_nextOtherAppItemIndex >= _otherAppItems.Count)
            {
                _nextOtherAppItemIndex = 0;
                CycleIsPassed = true;
            }

            return item;
        }

        public void StartNewCycle()
        {
            CycleIsPassed = !HasAnyItems;
        }
    }

    public class OtherAppItem
    {
        public string Id { get; set; }
        
        public string Title { get; set; }
        
        public string Description { get; set; }
        
        public string IconUrl { get; set; }
    }
}
