/*
 * Reads a level file from JSON into Level and Item objects and spawns each item as a curved sprite
 * on a backdrop, for a scene subclass to run. Awake waits for the platform, then switches off the
 * overlay render cameras, adds the reticle layer to the head cameras and takes the camera's fader,
 * and only then calls the subclass's DoStart, so those fields are unset before DoStart runs. The
 * static readers return null, zero or an empty list for a missing key, and the constructors depend
 * on that for optional fields.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System;
using System.Collections.Generic;
using System.Linq;
using MiniJSON;

/// <summary>
/// Base of a level scene: sets up the platform cameras, reads a level file and lays its items on the
/// curved backdrop. DoStart runs once the platform is ready.
/// </summary>
public abstract class GameBase : MonoBehaviour
{
    public enum eUnlockMission
    {
        Mission1,
        Mission2
    }

    public class Item
    {
        public enum eType
        {
            sprite,
            overlay
        }

        public string Sprite;
        public eType Type;
        // z is the sprite's bias
        public Vector3 Position;
        public Vector2 Size;
        public float Opacity;
        public float Radius;
        public float DistOffset;
        public Vector2 Offset;
        public BaseEffect[] Effects;

        /// <summary>
        /// Position and Size must each list at least two numbers; a third Position number becomes
        /// the sprite's bias, otherwise 0.
        /// </summary>
        public Item(Dictionary<string, object> json)
        {
            Sprite = Text(json, "Sprite");
            // eType.sprite is passed as the fallback for Type.
            Type = Utils.Parse.Enum(Text(json, "Type"), eType.sprite);
            var position = Numbers(json, "Position");
            Position = new Vector3(position[0], position[1], position.Length > 2 ? position[2] : 0f);
            var size = Numbers(json, "Size");
            Size = new Vector2(size[0], size[1]);
            // Opacity defaults to 1 when absent, unlike the other numbers, which default to 0.
            Opacity = json.ContainsKey("Opacity") ? Number(json, "Opacity") : 1f;
            Radius = Number(json, "Radius");
            DistOffset = Number(json, "DistOffset");
            var offset = Numbers(json, "Offset");
            // Offset needs two numbers; with fewer it is zero.
            Offset = offset.Length > 1 ? new Vector2(offset[0], offset[1]) : Vector2.zero;
            // Each name picks the nested effect class of that name with "Effect" appended.
            Effects = List(json, "Effects")
                .Select(o => (BaseEffect)Activator.CreateInstance(typeof(GameBase).GetNestedType(o + "Effect")))
                .ToArray();
        }
    }

    public class Level
    {
        public class DialogLine
        {
            public string Speaker;
            public string Line;
        }

        public class CompleteData
        {
            public string ItemGfx;
            public string[] Key;
            public string Unlock;
            public string NextLevel;
        }

        public class HintData
        {
            public int Count;
            public DialogLine[] Dialog;
        }

        public string Name;
        public string SpriteLocation;
        public List<Item> Items;
        public int TotalToFind;
        public float Time;
        public CompleteData Complete;
        public HintData Hint;
        public DialogLine[] Prolog;
        public DialogLine[] Epilog;

        public Level(Dictionary<string, object> json)
        {
            Name = Text(json, "Name");
            SpriteLocation = Text(json, "SpriteLocation");
            // Every entry in Items must be a JSON object.
            Items = List(json, "Items").Select(o => new Item((Dictionary<string, object>)o)).ToList();
            // The count is truncated, so 3.9 becomes 3.
            TotalToFind = (int)Number(json, "TotalToFind");
            Time = Number(json, "Time");
            // Without a Complete key an empty dictionary is read, so Complete always exists, with
            // null strings and an empty Key array.
            var complete = json.ContainsKey("Complete") ? (Dictionary<string, object>)json["Complete"] : new Dictionary<string, object>();
            Complete = new CompleteData
            {
                ItemGfx = Text(complete, "ItemGfx"),
                Key = List(complete, "Key").Select(o => o.ToString()).ToArray(),
                Unlock = Text(complete, "Unlock"),
                NextLevel = Text(complete, "NextLevel")
            };
            // Hint stays null when the file has no Hint key, and Prolog and Epilog are likewise
            // null when absent.
            if (json.ContainsKey("Hint"))
            {
                var hint = (Dictionary<string, object>)json["Hint"];
                Hint = new HintData { Count = (int)Number(hint, "Count"), Dialog = Dialog(hint, "Dialog") };
            }
            Prolog = Dialog(json, "Prolog");
            Epilog = Dialog(json, "Epilog");
        }

        static DialogLine[] Dialog(Dictionary<string, object> json, string key)
        {
            // A missing key gives null rather than an empty array, so callers can tell "no
            // dialogue" apart.
            if (!json.ContainsKey(key))
                return null;
            return List(json, key)
                .Cast<Dictionary<string, object>>()
                .Select(o => new DialogLine { Speaker = Text(o, "Speaker"), Line = Text(o, "Line") })
                .ToArray();
        }
    }

    /// <summary>
    /// An effect that CurvedSpriteEffect runs on a sprite: Start once, then Update every frame.
    /// </summary>
    public abstract class BaseEffect
    {
        public abstract void Start(CurvedSprite sprite);
        public abstract void Update(CurvedSprite sprite);
    }

    /// <summary>
    /// Lets the sprite's opacity swell and ebb once a second, between its own and half of it.
    /// </summary>
    public class PulseEffect : BaseEffect
    {
        float opacity;
        float time;

        public override void Start(CurvedSprite sprite)
        {
            // The alpha the sprite has at start becomes the peak of the pulse.
            opacity = sprite.Color.a;
        }

        public override void Update(CurvedSprite sprite)
        {
            time += UnityEngine.Time.deltaTime;
            var color = sprite.Color;
            // The factor runs from 1 down to 0.5 and back once a second: at 0 s full, at 0.5 s
            // half, so an opacity of 0.8 swings between 0.4 and 0.8.
            color.a = opacity * (0.75f + 0.25f * Mathf.Cos(time * 2f * Mathf.PI));
            sprite.Color = color;
        }
    }

    protected Fader Fader;
    protected Camera[] MainCamera;
    protected Camera[] OverlayCamera;
    protected int ReticleLayer;

    protected virtual void Awake()
    {
        PlatformSystem.PlatformManager.IsReady(m =>
        {
            // Render cameras that draw the Overlay layer stay off until a menu needs them, and
            // head cameras gain the Reticle layer.
            int overlay = 1 << LayerMask.NameToLayer("Overlay");
            ReticleLayer = 1 << LayerMask.NameToLayer("Reticle");
            // Inactive cameras under the camera root are included in the search.
            OverlayCamera = m.Camera.Root.GetComponentsInChildren<Camera>(true)
                .Where(cam => m.Camera.IsRenderCamera(cam) && (cam.cullingMask & overlay) != 0)
                .ToArray();
            foreach (var cam in OverlayCamera)
            {
                cam.gameObject.SetActive(false);
            }
            MainCamera = m.Camera.Head.GetComponentsInChildren<Camera>();
            foreach (var cam in MainCamera)
            {
                cam.cullingMask |= ReticleLayer;
            }
            Fader = m.Camera.Fader;
            // DoStart runs last, so the cameras and Fader are already set when it starts.
            DoStart();
        });
    }

    protected abstract void DoStart();

    /// <summary>
    /// A null array is ignored.
    /// </summary>
    protected void SetItemsEnabled(PhysicsRaycaster[] phys, bool enabled)
    {
        if (phys != null)
        {
            foreach (var p in phys)
            {
                p.enabled = enabled;
            }
        }
    }

    /// <summary>
    /// Lays every item of the level file on plane under itemRoot, overlays from overlayTemplate and
    /// the rest from spriteTemplate, and hands on the level and the items that can be found.
    /// </summary>
    protected void InitializeObjs(string json, CurvedSprite spriteTemplate, CurvedSprite overlayTemplate, CurvedPlane plane, Transform itemRoot, Action<Level, List<GazableSprite>> done)
    {
        // The JSON root must be an object; its entries are read by the Level constructor.
        var level = new Level(Json.Deserialize(json) as Dictionary<string, object>);
        // Reaching a level opens its location on the main menu's map (LocationController).
        PlayerPrefs.SetInt(level.Name, 1);

        var spawned = new List<GazableSprite>();
        foreach (var item in level.Items)
        {
            var overlay = item.Type == Item.eType.overlay;
            // The copy of the inactive template stays inactive while it is configured, and it is
            // switched on only as the last step of setup.
            CurvedSprite sprite = Instantiate(overlay ? overlayTemplate : spriteTemplate);
            // Textures load from "Item Sprites/" plus the level's sprite folder and the item's
            // name, so folder Shop and sprite Key give "Item Sprites/Shop/Key".
            sprite.Sprite = Resources.Load<Texture>("Item Sprites/" + level.SpriteLocation + "/" + item.Sprite);
            sprite.NormalizedSize = item.Size;
            sprite.NormalizedPosition = item.Position;
            sprite.Projection = plane;
            sprite.Bias = item.Position.z;
            sprite.Color = new Color(1f, 1f, 1f, item.Opacity);
            // Overlays are not collidable.
            sprite.Collidable = !overlay;
            if (item.Effects.Length > 0)
            {
                // The effect runner is added only when the item lists effects.
                sprite.gameObject.AddComponent<CurvedSpriteEffect>().Effects = item.Effects;
            }
            sprite.transform.SetParent(itemRoot, false);
            // The object is named after its sprite, which is the name that Host's look and click
            // commands search for.
            sprite.gameObject.name = item.Sprite;
            sprite.gameObject.SetActive(true);

            // Only copies that carry GazableSprite are handed on; in the shown level scene that is
            // the item template, not the overlay one.
            var gazable = sprite.GetComponent<GazableSprite>();
            if (gazable != null)
            {
                // Type is stored as its enum name, sprite or overlay.
                gazable.Type = item.Type.ToString();
                spawned.Add(gazable);
            }
        }

        // done runs right away, after every item has been spawned.
        done(level, spawned);
    }

    static object Value(Dictionary<string, object> json, string key)
    {
        object value;
        return json.TryGetValue(key, out value) ? value : null;
    }

    static string Text(Dictionary<string, object> json, string key)
    {
        var value = Value(json, key);
        return value == null ? null : value.ToString();
    }

    static float Number(Dictionary<string, object> json, string key)
    {
        var value = Value(json, key);
        // Any number the parser produced is converted to float, and a missing key gives 0.
        return value == null ? 0f : Convert.ToSingle(value);
    }

    static float[] Numbers(Dictionary<string, object> json, string key)
    {
        return List(json, key).Select(o => Convert.ToSingle(o)).ToArray();
    }

    static List<object> List(Dictionary<string, object> json, string key)
    {
        // A missing key, or a value that is not a list, gives a new empty list.
        return Value(json, key) as List<object> ?? new List<object>();
    }
}
