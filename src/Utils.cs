/*
 * Static helpers for the rest of the game. Wait queues a condition with an action on one
 * WaitRunner that is kept across scene loads; each frame the runner tests every queued condition,
 * then drops and runs each action whose condition holds. Load holds an async scene load at its
 * ready point so a callback runs before activation. Create builds typed dictionaries from parsed
 * JSON objects through casts and converters, and HSBColor converts between RGB and hue, saturation
 * and brightness.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Utils
{
    public static class Wait
    {
        /// <summary>
        /// Runs action once the given seconds of game time have passed.
        /// </summary>
        public static void For(float seconds, Action action)
        {
            // The end time is fixed now, so at Time.time 10 with seconds 2 the action runs on the
            // first runner frame at or after 12; zero or negative seconds still wait for that
            // frame.
            var end = Time.time + seconds;
            Until(() => Time.time >= end, action);
        }

        /// <summary>
        /// Runs action on the first frame that condition is true.
        /// </summary>
        public static void Until(Func<bool> condition, Action action)
        {
            // This only queues: the action never runs inside this call, even when the condition
            // already holds.
            WaitRunner.Instance.Add(condition, action);
        }
    }

    /// <summary>
    /// Kept across scenes, so a wait started by an object outlives it.
    /// </summary>
    public class WaitRunner : MonoBehaviour
    {
        static WaitRunner _Instance;

        List<KeyValuePair<Func<bool>, Action>> waits = new List<KeyValuePair<Func<bool>, Action>>();

        public static WaitRunner Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new GameObject("Wait").AddComponent<WaitRunner>();
                    DontDestroyOnLoad(_Instance.gameObject);
                }
                return _Instance;
            }
        }

        public void Add(Func<bool> condition, Action action)
        {
            waits.Add(new KeyValuePair<Func<bool>, Action>(condition, action));
        }

        void Update()
        {
            // Iterating a copy lets actions queue new waits, which are first tested next frame.
            // Removing before running keeps a throwing action from running again, though the throw
            // ends this frame's pass over the rest.
            foreach (var wait in waits.ToArray())
            {
                if (wait.Key())
                {
                    waits.Remove(wait);
                    wait.Value();
                }
            }
        }
    }

    public static class Load
    {
        /// <summary>
        /// Loads the scene in the background; done runs just before the new scene replaces this one.
        /// </summary>
        public static IEnumerator SceneAsync(string name, Action done)
        {
            // Nothing here happens until the iterator is run, for example by StartCoroutine.
            var op = SceneManager.LoadSceneAsync(name);
            // With activation held back, progress stops at 0.9 once loading is done, so done runs
            // while the old scene is still up.
            op.allowSceneActivation = false;
            while (op.progress < 0.9f)
            {
                yield return null;
            }
            if (done != null)
                done();
            op.allowSceneActivation = true;
        }
    }

    public static class Create
    {
        /// <summary>
        /// Reads json[key] as an object whose keys are the dictionary's keys and whose values pass
        /// through value.
        /// </summary>
        public static Dictionary<K, V> Dictionary<K, V, T>(Dictionary<string, object> json, string key, Func<T, V> value)
        {
            // Each key is cast from string, so K must be string or object; any other K throws
            // InvalidCastException.
            return Dictionary<K, string, V, T>(json, key, value, k => (K)(object)k);
        }

        public static Dictionary<K, V> Dictionary<K, SK, V, SV>(Dictionary<string, object> json, string key, Func<SV, V> value, Func<SK, K> makeKey)
        {
            // A missing key throws KeyNotFoundException. Each value must have SV's exact runtime
            // type: a boxed long can't be unboxed as int.
            var source = (Dictionary<string, object>)json[key];
            // Keys that makeKey maps to the same value throw ArgumentException.
            return source.ToDictionary(p => makeKey((SK)(object)p.Key), p => value((SV)p.Value));
        }

        public static Dictionary<K, V> Dictionary<K, SK, V, SV>(Dictionary<SK, SV> source, Func<SV, V> value, Func<SK, K> makeKey)
        {
            return source.ToDictionary(p => makeKey(p.Key), p => value(p.Value));
        }
    }

    public static class Parse
    {
        /// <summary>
        /// The enum value named by text, or fallback when text names none.
        /// </summary>
        public static T Enum<T>(string text, T fallback) where T : struct
        {
            T result;
            // Null or unmatched text gives fallback; a numeric string parses even when no member
            // has that value.
            return System.Enum.TryParse(text, out result) ? result : fallback;
        }
    }
}

namespace Utils.Graphics
{
    /// <summary>
    /// A color as hue, saturation and brightness, each from 0 to 1.
    /// </summary>
    public struct HSBColor
    {
        public float h;
        public float s;
        public float b;
        public float a;

        public HSBColor(float h, float s, float b, float a)
        {
            this.h = h;
            this.s = s;
            this.b = b;
            this.a = a;
        }

        public static HSBColor FromColor(Color color)
        {
            var max = Math.Max(color.r, Math.Max(color.g, color.b));
            var min = Math.Min(color.r, Math.Min(color.g, color.b));
            var delta = max - min;
            var h = 0f;
            if (delta > 0f)
            {
                // Hue comes from the sector of the largest channel, and on a tie red wins over
                // green. Magenta (1, 0, 1) takes the red branch: -1, then -1/6, wrapped to 0.8333.
                if (max == color.r)
                    h = (color.g - color.b) / delta;
                else if (max == color.g)
                    h = 2f + (color.b - color.r) / delta;
                else
                    h = 4f + (color.r - color.g) / delta;
                h /= 6f;
                if (h < 0f)
                    h += 1f;
            }
            // Gray and black have delta 0, so hue and saturation stay 0.
            return new HSBColor(h, max > 0f ? delta / max : 0f, max, color.a);
        }

        public Color ToColor()
        {
            // Only the fractional part of h counts, so 1.25 and -0.75 both act as 0.25.
            var hue = (h - (float)Math.Floor(h)) * 6f;
            var sector = (int)hue % 6;
            var f = hue - (float)Math.Floor(hue);
            var p = b * (1f - s);
            var q = b * (1f - s * f);
            var t = b * (1f - s * (1f - f));
            // Each sector puts b in its leading channel. For example, h 0.5 with s and b at 1
            // gives sector 3 and f 0, so the colour is (0, 1, 1), cyan.
            switch (sector)
            {
                case 0: return new Color(b, t, p, a);
                case 1: return new Color(q, b, p, a);
                case 2: return new Color(p, b, t, a);
                case 3: return new Color(p, q, b, a);
                case 4: return new Color(t, p, b, a);
                default: return new Color(b, p, q, a);
            }
        }
    }
}
