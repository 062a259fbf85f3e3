// Stand-in for Unity's Resources (UnityEngine): assets are read from the Resources folder beside
// the binaries. A *.asset file is a JSON object whose "type" names the ScriptableObject class and
// whose other members set its public fields; a reference to another asset is its name. Any other
// file is a TextAsset. Each asset is loaded once, so every caller shares the same instance.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Loader;
using System.Text.Json;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly Dictionary<string, Object> _loaded = new Dictionary<string, Object>();
        private static readonly Dictionary<string, Object> _placeholders = new Dictionary<string, Object>();
        private static Dictionary<string, string> _files;
        private static Dictionary<string, Type> _assetTypes;
        private static readonly Dictionary<string, Type> _types = new Dictionary<string, Type>();

        public static string Folder => Path.Combine(AppContext.BaseDirectory, "Resources");

        /// <summary>Resource paths (relative, no extension) to their files.</summary>
        private static Dictionary<string, string> Files
        {
            get
            {
                if (_files == null)
                {
                    _files = Directory.Exists(Folder)
                        ? Directory.GetFiles(Folder, "*", SearchOption.AllDirectories).ToDictionary(
                            a => Path.ChangeExtension(Path.GetRelativePath(Folder, a), null).Replace('\\', '/'))
                        : new Dictionary<string, string>();
                }
                return _files;
            }
        }

        public static T Load<T>(string path) where T : Object => Files.ContainsKey(path) ? LoadPath(path) as T : null;

        public static T[] LoadAll<T>(string path) where T : Object
        {
            return Files.Keys.Where(a => path == string.Empty || a.StartsWith(path.TrimEnd('/') + "/"))
                .OrderBy(a => a, StringComparer.Ordinal)
                .Where(a => typeof(T).IsAssignableFrom(GetAssetType(a)))
                .Select(a => (T)LoadPath(a))
                .ToArray();
        }

        private static Type GetAssetType(string path)
        {
            if (!_types.TryGetValue(path, out var type))
            {
                type = typeof(TextAsset);
                if (Files[path].EndsWith(".asset"))
                {
                    using (var document = JsonDocument.Parse(File.ReadAllText(Files[path])))
                    {
                        type = FindType(document.RootElement.GetProperty("type").GetString());
                    }
                }
                _types[path] = type;
            }
            return type;
        }

        private static Type FindType(string name)
        {
            if (_assetTypes == null)
            {
                _assetTypes = new Dictionary<string, Type>();
                foreach (var type in AssemblyLoadContext.GetLoadContext(typeof(Resources).Assembly).Assemblies.SelectMany(a => a.GetTypes()).Where(a => typeof(ScriptableObject).IsAssignableFrom(a)))
                {
                    _assetTypes[type.Name] = type;
                    _assetTypes[type.FullName] = type;
                }
            }
            return _assetTypes[name];
        }

        private static Object LoadPath(string path)
        {
            if (_loaded.TryGetValue(path, out var asset))
            {
                return asset;
            }
            var file = Files[path];
            if (!file.EndsWith(".asset"))
            {
                asset = new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
                _loaded[path] = asset;
                return asset;
            }
            using (var document = JsonDocument.Parse(File.ReadAllText(file)))
            {
                var root = document.RootElement;
                var scriptable = ScriptableObject.CreateInstance(FindType(root.GetProperty("type").GetString()));
                scriptable.name = Path.GetFileName(path);
                _loaded[path] = scriptable;
                Fill(scriptable, root);
                return scriptable;
            }
        }

        private static void Fill(object target, JsonElement json)
        {
            foreach (var member in json.EnumerateObject().Where(a => a.Name != "type"))
            {
                // A JSON member with no matching public field throws here, whereas Unity skips
                // serialized data for fields a class no longer has.
                var field = target.GetType().GetField(member.Name, BindingFlags.Public | BindingFlags.Instance)
                    ?? throw new InvalidDataException(string.Format("{0} has no field {1}.", target.GetType().Name, member.Name));
                field.SetValue(target, Read(field.FieldType, member.Value));
            }
        }

        private static object Read(Type type, JsonElement json)
        {
            if (json.ValueKind == JsonValueKind.Null)
            {
                return null;
            }
            if (type == typeof(string)) return json.GetString();
            if (type == typeof(bool)) return json.GetBoolean();
            if (type == typeof(int)) return json.GetInt32();
            if (type == typeof(float)) return json.GetSingle();
            if (type.IsEnum) return json.ValueKind == JsonValueKind.String ? Enum.Parse(type, json.GetString()) : Enum.ToObject(type, json.GetInt32());
            if (typeof(Object).IsAssignableFrom(type)) return FindAsset(type, json.GetString());
            if (type.IsArray)
            {
                var items = json.EnumerateArray().Select(a => Read(type.GetElementType(), a)).ToArray();
                var array = Array.CreateInstance(type.GetElementType(), items.Length);
                Array.Copy(items, array, items.Length);
                return array;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in json.EnumerateArray()) list.Add(Read(type.GetGenericArguments()[0], item));
                return list;
            }
            var value = type.GetConstructor(Type.EmptyTypes) != null || type.IsValueType ? Activator.CreateInstance(type) : RuntimeHelpers.GetUninitializedObject(type);
            Fill(value, json);
            return value;
        }

        /// <summary>An asset by its path or its file name; art and sound are named placeholders.</summary>
        private static Object FindAsset(Type type, string name)
        {
            if (typeof(ScriptableObject).IsAssignableFrom(type) || type == typeof(TextAsset))
            {
                var path = Files.ContainsKey(name) ? name : Files.Keys.Where(a => Path.GetFileName(a) == name && type.IsAssignableFrom(GetAssetType(a))).SingleOrDefault()
                    ?? throw new InvalidDataException(string.Format("No {0} asset named {1}.", type.Name, name));
                return LoadPath(path);
            }
            var key = type.Name + "/" + name;
            if (!_placeholders.TryGetValue(key, out var placeholder))
            {
                // Art and sound are never read from files: each type and name pair gets one empty
                // object that holds only its name, and every asset naming it shares that object;
                // Unity loads the real mesh, sprite, texture or clip.
                placeholder = (Object)Activator.CreateInstance(type);
                placeholder.name = name;
                _placeholders[key] = placeholder;
            }
            return placeholder;
        }

        /// <summary>The named placeholder for a piece of art or sound, the one assets refer to by that name.</summary>
        public static T Placeholder<T>(string name) where T : Object => (T)FindAsset(typeof(T), name);
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }

        public string text { get; }
    }
}
