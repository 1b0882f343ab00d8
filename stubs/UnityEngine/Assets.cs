// Stand-in for the Unity engine: resources, prefabs, text, textures, audio clips, asset bundles, prefs.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        // From Resources/ beside the program: <path>.prefab is a view, any other <path> or <path>.* a TextAsset.
        public static Object Load(string path)
        {
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            if (File.Exists(file + ".prefab"))
            {
                return Prefab.Parse(File.ReadAllText(file + ".prefab"));
            }
            string dir = Path.GetDirectoryName(file);
            string hit = File.Exists(file) ? file : Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(file) + ".*").FirstOrDefault() : null;
            return hit == null ? null : new TextAsset(Path.GetFileName(path), File.ReadAllBytes(hit));
        }
    }

    // A prefab file: {"name":..,"active":false,"components":["Type"],"children":[..]}.
    static class Prefab
    {
        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

        internal static GameObject Parse(string json)
        {
            return Build(JObject.Parse(json));
        }

        static GameObject Build(JObject j)
        {
            GameObject g = new GameObject((string)j["name"], false);
            g.self = (bool?)j["active"] ?? true;
            foreach (JToken c in j["components"] ?? new JArray())
            {
                Type t = Find((string)c);
                if (t == null)
                {
                    Debug.LogWarning("The referenced script (" + c + ") on " + g.name + " is missing!");
                }
                else
                {
                    g.Add(t);
                }
            }
            foreach (JToken child in j["children"] ?? new JArray())
            {
                Build((JObject)child).transform.Link(g.transform);
            }
            return g;
        }

        static Type Find(string name)
        {
            if (!types.TryGetValue(name, out Type found))
            {
                foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
                {
                    Type[] list;
                    try
                    {
                        list = a.GetTypes();
                    }
                    catch (ReflectionTypeLoadException e)
                    {
                        list = e.Types;
                    }
                    found = found ?? list.FirstOrDefault(t => t != null && t.Name == name && typeof(Component).IsAssignableFrom(t));
                }
                types[name] = found;
            }
            return found;
        }
    }

    public class TextAsset : Object
    {
        readonly byte[] bytes;

        internal TextAsset(string name, byte[] bytes)
        {
            this.name = name;
            this.bytes = bytes;
        }

        public string text => Decode(bytes);

        public override string ToString()
        {
            return text;
        }

        // UTF-8 text, a byte-order mark dropped.
        internal static string Decode(byte[] data)
        {
            return new StreamReader(new MemoryStream(data)).ReadToEnd();
        }
    }

    public class Texture : Object
    {
        public int width { get; internal set; }

        public int height { get; internal set; }

        public int anisoLevel { get; set; }

        public FilterMode filterMode { get; set; }
    }

    public sealed class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        // Takes the size from a PNG's IHDR; false for anything else.
        public bool LoadImage(byte[] data)
        {
            // Only a PNG's size is read, and no pixels are decoded; Unity's LoadImage also takes
            // JPG data and fills the texture.
            if (data == null || data.Length < 24 || data[0] != 0x89 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G')
            {
                return false;
            }
            width = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
            height = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
            return true;
        }
    }

    public sealed class AudioClip : Object
    {
        float[] data;

        public int frequency { get; private set; }

        public int samples { get; private set; }

        public int channels { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, data = new float[lengthSamples * channels] };
        }

        public bool SetData(float[] data, int offsetSamples)
        {
            int at = offsetSamples * channels;
            Array.Copy(data, 0, this.data, at, Math.Min(data.Length, this.data.Length - at));
            return true;
        }
    }

    // A zip archive: entries are assets by name, "X.prefab" a view, "AssetBundleManifest" the manifest.
    public sealed class AssetBundle : Object
    {
        readonly Dictionary<string, byte[]> entries = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);

        internal AssetBundle(byte[] zip)
        {
            using (ZipArchive archive = new ZipArchive(new MemoryStream(zip)))
            {
                foreach (ZipArchiveEntry e in archive.Entries)
                {
                    MemoryStream m = new MemoryStream();
                    using (Stream s = e.Open())
                    {
                        s.CopyTo(m);
                    }
                    entries[e.FullName] = m.ToArray();
                }
            }
        }

        public static AssetBundle LoadFromFile(string path)
        {
            try
            {
                return new AssetBundle(File.ReadAllBytes(path));
            }
            catch (Exception)
            {
                Debug.LogError("Unable to open archive file: " + path);
                return null;
            }
        }

        public Object LoadAsset(string name)
        {
            foreach (KeyValuePair<string, byte[]> e in entries)
            {
                string key = e.Key;
                if (!key.Equals(name, StringComparison.OrdinalIgnoreCase) && !key.StartsWith(name + ".", StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                string text = TextAsset.Decode(e.Value);
                if (key.Split('.')[0] == "AssetBundleManifest")
                {
                    return new AssetBundleManifest(text);
                }
                return key.EndsWith(".prefab", StringComparison.OrdinalIgnoreCase) ? Prefab.Parse(text) : new TextAsset(name, e.Value);
            }
            return null;
        }

        public T LoadAsset<T>(string name) where T : Object
        {
            return LoadAsset(name) as T;
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            // This only marks the bundle destroyed and ignores the flag; in Unity, true also
            // destroys the objects loaded from the bundle.
            destroyed = true;
        }
    }

    public sealed class AssetBundleManifest : Object
    {
        readonly Dictionary<string, string[]> dependencies;

        internal AssetBundleManifest(string json)
        {
            dependencies = JsonConvert.DeserializeObject<Dictionary<string, string[]>>(json);
        }

        public string[] GetAllDependencies(string assetBundleName)
        {
            return dependencies.TryGetValue(assetBundleName, out string[] d) ? d : new string[0];
        }
    }

    // Kept as JSON in persistentDataPath/PlayerPrefs.json, written on each change.
    public static class PlayerPrefs
    {
        static Dictionary<string, object> prefs;
        static string loadedFrom;

        static string File => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        static Dictionary<string, object> Prefs
        {
            get
            {
                if (loadedFrom != File)
                {
                    loadedFrom = File;
                    prefs = System.IO.File.Exists(loadedFrom) ? JsonConvert.DeserializeObject<Dictionary<string, object>>(System.IO.File.ReadAllText(loadedFrom)) : new Dictionary<string, object>();
                }
                return prefs;
            }
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Prefs.TryGetValue(key, out object v) && v is long l ? (int)l : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Prefs[key] = (long)value;
            // Each change writes the file at once, where Unity writes prefs on PlayerPrefs.Save or
            // on quit.
            Save();
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Prefs.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        }

        static void Save()
        {
            System.IO.File.WriteAllText(File, JsonConvert.SerializeObject(Prefs));
        }
    }
}
