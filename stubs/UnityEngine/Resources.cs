/*
 * Stand-in for Unity's Resources and JsonUtility (not the real engine). An asset is read from
 * Assets/Resources/<path>.json through JsonUtility; a field that refers to another asset holds that
 * asset's name and is loaded by name the same way. Sprites, textures, clips, materials and shaders
 * without a file are blank placeholders named after their path; a GameObject is the prefab the host
 * registered under that name; a TextAsset is Assets/Resources/<path>.txt. JsonUtility hands the work
 * to Newtonsoft.Json over the serialized fields.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public static class Resources
    {
        private static readonly Dictionary<(Type, string), Object> _cache = new Dictionary<(Type, string), Object>();
        private static readonly HashSet<string> _placeholders = new HashSet<string> { "Sprite", "Texture2D", "AudioClip", "AnimationClip", "Material", "Shader" };

        internal static void ClearCache() => _cache.Clear();

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        public static Object Load(string path, Type type)
        {
            if (_cache.TryGetValue((type, path), out Object l_cached) && l_cached) return l_cached;
            Object l_asset = null;
            string l_file = Path.Combine(Host.AssetsPath, "Resources", path);
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                Host.Prefabs.TryGetValue(path, out GameObject l_prefab);
                l_asset = type == typeof(GameObject) ? l_prefab : l_prefab?.GetComponent(type);
            }
            else if (type == typeof(TextAsset))
            {
                if (File.Exists(l_file + ".txt")) l_asset = new TextAsset { text = File.ReadAllText(l_file + ".txt") };
            }
            else if (File.Exists(l_file + ".json"))
            {
                l_asset = (Object)Activator.CreateInstance(type, true);
                l_asset.name = Path.GetFileName(path);
                _cache[(type, path)] = l_asset;
                JsonUtility.FromJsonOverwrite(File.ReadAllText(l_file + ".json"), l_asset);
            }
            else if (_placeholders.Contains(type.Name))
            {
                l_asset = (Object)Activator.CreateInstance(type, true);
            }
            if (l_asset != null && !(l_asset is Component) && !(l_asset is GameObject)) l_asset.name = Path.GetFileName(path);
            _cache[(type, path)] = l_asset;
            return l_asset;
        }

        /// <summary>The assets of the folder whose JSON fields all belong to T.</summary>
        public static T[] LoadAll<T>(string path) where T : Object
        {
            string l_folder = Path.Combine(Host.AssetsPath, "Resources", path);
            var l_found = new List<T>();
            // A folder that does not exist makes Directory.GetFiles throw here, whereas Unity's
            // Resources.LoadAll returns an empty array for such a path.
            foreach (string file in Directory.GetFiles(l_folder, "*.json").OrderBy(f => f))
            {
                try
                {
                    JsonConvert.PopulateObject(File.ReadAllText(file), Activator.CreateInstance(typeof(T), true), JsonUtility.Strict);
                }
                catch (JsonException)
                {
                    continue;
                }
                string l_path = Path.Combine(path, Path.GetFileNameWithoutExtension(file)).Replace('\\', '/');
                l_found.Add(Load<T>(l_path));
            }
            return l_found.ToArray();
        }
    }

    public static class JsonUtility
    {
        internal static readonly JsonSerializerSettings Settings = Create(MissingMemberHandling.Ignore);
        internal static readonly JsonSerializerSettings Strict = Create(MissingMemberHandling.Error);

        private static JsonSerializerSettings Create(MissingMemberHandling missing) => new JsonSerializerSettings
        {
            ContractResolver = new FieldResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            MissingMemberHandling = missing,
            Converters = { new AssetConverter() },
        };

        public static string ToJson(object obj) => JsonConvert.SerializeObject(obj, Settings);
        public static string ToJson(object obj, bool prettyPrint) => JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, Settings);
        /// <summary>
        /// Accepts types derived from Object too, unlike Unity's JsonUtility.FromJson, which
        /// rejects them and leaves such objects to FromJsonOverwrite.
        /// </summary>
        public static T FromJson<T>(string json) => JsonConvert.DeserializeObject<T>(json, Settings);
        public static void FromJsonOverwrite(string json, object objectToOverwrite) => JsonConvert.PopulateObject(json, objectToOverwrite, Settings);

        private class FieldResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType) => Object.SerializedFields(objectType, false).Cast<MemberInfo>().ToList();

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty l_property = base.CreateProperty(member, memberSerialization);
                l_property.Readable = l_property.Writable = true;
                return l_property;
            }

            protected override JsonContract CreateContract(Type objectType)
            {
                // Transforms enumerate their children; like every other object they serialize by fields.
                return typeof(Object).IsAssignableFrom(objectType) ? CreateObjectContract(objectType) : base.CreateContract(objectType);
            }
        }

        // A reference to another asset is written as its name and read back through Resources.
        private class AssetConverter : JsonConverter
        {
            public override bool CanConvert(Type objectType) => typeof(Object).IsAssignableFrom(objectType);

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                return reader.Value is string l_name && l_name.Length > 0 ? Resources.Load(l_name, objectType) : null;
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                writer.WriteValue(((Object)value).name);
            }
        }
    }
}
