// Stand-in for the part of the I2 Localization plug-in that the game does not vendor in src/I2:
// LocalizationManager over the terms file Resources/I2Languages.json, and SimpleJSON handing on to
// System.Text.Json.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using UnityEngine;

namespace I2.Loc
{
    /// <summary>The terms file: languages with their codes, and each term's translations in that order.</summary>
    public class LanguageSource
    {
        public List<string> Languages { get; } = new List<string>();
        public List<string> Codes { get; } = new List<string>();
        public Dictionary<string, string[]> Terms { get; } = new Dictionary<string, string[]>();

        public static LanguageSource Load()
        {
            var source = new LanguageSource();
            var root = SimpleJSON.JSON.Parse(Resources.Load<TextAsset>("I2Languages").text);
            foreach (SimpleJSON.JSONNode language in root["languages"].AsArray)
            {
                source.Languages.Add(language["name"]);
                source.Codes.Add(language["code"]);
            }
            var terms = root["terms"].AsObject;
            foreach (var term in terms.Keys)
            {
                source.Terms[term] = terms[term].AsArray.Cast<SimpleJSON.JSONNode>().Select(a => (string)a).ToArray();
            }
            return source;
        }
    }

    public static class LocalizationManager
    {
        public delegate void OnLocalizeCallback();

        private static string _currentLanguage;

        public static event OnLocalizeCallback OnLocalizeEvent;

        public static List<LanguageSource> Sources { get; } = new List<LanguageSource>();

        private static LanguageSource Source
        {
            get
            {
                UpdateSources();
                return Sources[0];
            }
        }

        public static void UpdateSources()
        {
            if (Sources.Count == 0)
            {
                Sources.Add(LanguageSource.Load());
            }
        }

        /// <summary>Starts in the device's language where the terms have it, else in English.</summary>
        public static string CurrentLanguage
        {
            get
            {
                if (_currentLanguage == null)
                {
                    var index = Source.Codes.IndexOf(PreciseLocale.GetLanguageID().Substring(0, 2));
                    _currentLanguage = index >= 0 ? Source.Languages[index] : "English";
                }
                return _currentLanguage;
            }
            set
            {
                // Changes the language for this run only and stores nothing, whereas the plug-in
                // also remembers the choice across restarts.
                if (HasLanguage(value) && value != CurrentLanguage)
                {
                    _currentLanguage = value;
                    Debug.Log("LocalizationManager. Language: " + value + ".");
                    OnLocalizeEvent?.Invoke();
                }
            }
        }

        public static string CurrentLanguageCode => Source.Codes[Source.Languages.IndexOf(CurrentLanguage)];

        public static bool HasLanguage(string language) => Source.Languages.Contains(language);

        public static List<string> GetAllLanguages() => Source.Languages.ToList();

        /// <summary>Null for a term the file does not hold.</summary>
        public static string GetTranslation(string term) =>
            Source.Terms.TryGetValue(term, out var translations) ? translations[Source.Languages.IndexOf(CurrentLanguage)] : null;
    }
}

namespace I2.Loc.SimpleJSON
{
    public static class JSON
    {
        public static JSONNode Parse(string json)
        {
            using (var document = JsonDocument.Parse(json))
            {
                return JSONNode.From(document.RootElement.Clone());
            }
        }
    }

    /// <summary>A node of a parsed document; a missing member is a node with no value.</summary>
    public class JSONNode : IEnumerable
    {
        protected readonly JsonElement Element;

        protected JSONNode(JsonElement element) { Element = element; }

        internal static JSONNode From(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Array: return new JSONArray(element);
                case JsonValueKind.Object: return new JSONObject(element);
                default: return new JSONNode(element);
            }
        }

        public JSONNode this[string key] =>
            Element.ValueKind == JsonValueKind.Object && Element.TryGetProperty(key, out var value) ? From(value) : new JSONNode(default);

        public JSONNode this[int index] =>
            Element.ValueKind == JsonValueKind.Array && index < Element.GetArrayLength() ? From(Element[index]) : new JSONNode(default);

        public JSONArray AsArray => this as JSONArray;
        public JSONObject AsObject => this as JSONObject;

        public string Value
        {
            get
            {
                switch (Element.ValueKind)
                {
                    case JsonValueKind.String: return Element.GetString();
                    case JsonValueKind.Undefined:
                    case JsonValueKind.Null: return null;
                    default: return Element.GetRawText();
                }
            }
        }

        public static implicit operator string(JSONNode node) => node?.Value;

        public IEnumerator GetEnumerator()
        {
            switch (Element.ValueKind)
            {
                case JsonValueKind.Array: return Element.EnumerateArray().Select(From).GetEnumerator();
                case JsonValueKind.Object: return Element.EnumerateObject().Select(a => From(a.Value)).GetEnumerator();
                default: return Enumerable.Empty<JSONNode>().GetEnumerator();
            }
        }

        public override string ToString() => Element.ValueKind == JsonValueKind.Undefined ? string.Empty : Element.GetRawText();
    }

    public class JSONArray : JSONNode
    {
        internal JSONArray(JsonElement element) : base(element) { }
    }

    public class JSONObject : JSONNode
    {
        internal JSONObject(JsonElement element) : base(element) { }

        public IEnumerable<string> Keys => Element.EnumerateObject().Select(a => a.Name).ToList();
    }
}
