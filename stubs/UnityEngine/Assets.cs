// Stand-in for Unity's assets and storage: Mesh, Material, Texture, TextAsset, Resources (files
// under Resources/ beside the program) and PlayerPrefs (a JSON file, path from PLAYERPREFS_FILE or
// PlayerPrefs.json beside the program).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public Vector2[] uv = new Vector2[0];
        public int[] triangles = new int[0];
        public Color[] colors = new Color[0];
        public Bounds bounds;

        public void RecalculateBounds()
        {
            if (vertices.Length == 0) { bounds = new Bounds(); return; }
            var min = vertices[0];
            var max = vertices[0];
            foreach (var v in vertices)
            {
                min = new Vector3(Math.Min(min.x, v.x), Math.Min(min.y, v.y), Math.Min(min.z, v.z));
                max = new Vector3(Math.Max(max.x, v.x), Math.Max(max.y, v.y), Math.Max(max.z, v.z));
            }
            // Only the centre is set; Unity's RecalculateBounds also sizes the box to fit the
            // vertices, while here the size stays at its default.
            bounds = new Bounds { center = (min + max) * 0.5f };
        }
    }

    public class Material : Object
    {
        public Color color = Color.white;
        public Texture mainTexture;
        Dictionary<string, float> floats = new Dictionary<string, float>();

        protected override Object CloneObject()
        {
            var copy = (Material)base.CloneObject();
            copy.floats = new Dictionary<string, float>(floats);
            return copy;
        }

        public void SetFloat(string name, float value) { floats[name] = value; }
        public float GetFloat(string name) { return floats.TryGetValue(name, out var v) ? v : 0f; }
        /// <summary>
        /// Always true here, with nothing activated; Unity's SetPass readies that shader pass for
        /// rendering and can return false.
        /// </summary>
        public bool SetPass(int pass) { return true; }
    }

    public class Texture : Object { }

    public class Texture2D : Texture { }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; private set; }
    }

    public static class Resources
    {
        static GameObject holder;

        /// <summary>
        /// .json or .txt gives a TextAsset, .png a Texture2D, and for a component type a prefab-like
        /// object holding that component: it is active itself but kept out of the scene, so only its
        /// instances show.
        /// </summary>
        public static T Load<T>(string path) where T : Object
        {
            var file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            var name = Path.GetFileName(path);
            if (typeof(T).IsAssignableFrom(typeof(TextAsset)))
            {
                foreach (var ext in new[] { ".json", ".txt" })
                    if (File.Exists(file + ext)) return (T)(Object)new TextAsset(File.ReadAllText(file + ext)) { name = name };
            }
            if (!File.Exists(file + ".png")) return null;
            if (typeof(T).IsAssignableFrom(typeof(Texture2D)))
                return (T)(Object)new Texture2D { name = name };
            if (!typeof(Component).IsAssignableFrom(typeof(T))) return null;
            if (holder == null)
            {
                holder = new GameObject("Resources");
                holder.SetActive(false);
                Object.DontDestroyOnLoad(holder);
            }
            var go = new GameObject(name);
            go.transform.SetParent(holder.transform, false);
            return (T)(Object)go.AddComponent(typeof(T));
        }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;

        static string FilePath
        {
            get { return Environment.GetEnvironmentVariable("PLAYERPREFS_FILE") ?? Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.json"); }
        }

        static Dictionary<string, object> Values
        {
            get
            {
                if (values == null)
                {
                    values = new Dictionary<string, object>();
                    if (File.Exists(FilePath))
                    {
                        foreach (var p in JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath)))
                            values[p.Key] = p.Value.ValueKind == JsonValueKind.Number ? p.Value.GetInt32() : (object)p.Value.GetString();
                    }
                }
                return values;
            }
        }

        /// <summary>Forgets what is in memory, so the next read comes from the file, as after a restart.</summary>
        internal static void Reload() { values = null; }

        static void Set(string key, object value)
        {
            Values[key] = value;
            // Every set rewrites the whole file at once; Unity keeps changes in memory until
            // PlayerPrefs.Save is called or the application quits.
            Save();
        }

        static void Save() { File.WriteAllText(FilePath, JsonSerializer.Serialize(Values)); }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value); }
        public static int GetInt(string key, int defaultValue = 0) { return Values.TryGetValue(key, out var v) && v is int i ? i : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { return Values.TryGetValue(key, out var v) && v is string s ? s : defaultValue; }
    }
}
