/*
 * Maps source strings to translations loaded from a JSON resource for the chosen language. When no
 * entry exists, GetString returns the source string unchanged. Instance finds an existing
 * component or creates a persistent one, and Initialize loads the table only once.
 */
using UnityEngine;
using System.Collections.Generic;
using MiniJSON;

public class Localize : MonoBehaviour {
    private static Localize _Instance;

    Dictionary<string, string> stringMap = new Dictionary<string, string>();

    public static Localize Instance {
        get {
            if (_Instance == null) {
                _Instance = GameObject.FindObjectOfType<Localize>();
            }
            if (_Instance == null) {
                // spawn in memory
                _Instance = new GameObject("Localizer").AddComponent<Localize>();
                // Initialised at once because Start has not yet run on a fresh component, whose
                // Language is the enum default, English.
                _Instance.Initialize();
                GameObject.DontDestroyOnLoad(_Instance);
            }
            return _Instance;
        }
    }

    public enum eLanguage {
        English,
        Chinese
    }

    public eLanguage Language;

    private bool Initialized = false;

    void Start () {
        Initialize();
    }    

    void Initialize() {
        if (!Initialized) {
            Debug.Log("Language: " + Language.ToString());
            // load up a file based on the language.
            var asset = Resources.Load<TextAsset>("Languages/" + Language.ToString());
            if (asset != null) {
                object o = Json.Deserialize(asset.text);
                var dict = o as Dictionary<string, object>;
                // Each value is converted with ToString.
                stringMap = Utils.Create.Dictionary<string, string, string, object>(dict, (object o1) => { return o1.ToString(); }, (p) => { return p; });
            }
            Initialized = true;

        }
    }

    public string GetString(string src) {
        string dest;
        if (stringMap.TryGetValue(src, out dest)) {
            return dest;
        }

        return src;
    }
}
