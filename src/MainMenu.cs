/*
 * Builds and runs a VR main menu. Once the platform is ready, Awake fixes camera layers, binds the
 * gaze and VR toggles to stored game state, and calls Initialize. Initialize reads a JSON config
 * and a JSON item layout, then spawns a clickable curved sprite for each item whose mission is
 * unlocked. A click maps the sprite name to a mission and may go through the buy screen first. It
 * then runs the card effect, music fade and screen fade before loading the mission's scene. The
 * Started flag is shared by every transition path, so only the first one requested runs.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using MiniJSON;


/// <summary>
/// Menu entry component that forwards a pointer click to the OnClick subscribers, passing itself so
/// the handler can read the object name.
/// </summary>
[RequireComponent(typeof(CurvedSprite))]
public class MainMenuOption : MonoBehaviour, IPointerClickHandler
{
    public System.Action<MainMenuOption> OnClick;

    /// <summary>
    /// Returns the game object name, which MainMenu sets to the item's sprite name and uses as the
    /// lookup key.
    /// </summary>
    public override string ToString()
    {
        return gameObject.name;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        OnClick(this);
    }
}

public class MainMenu : MonoBehaviour
{
    [Tooltip("JSON file configuring the game")]
    public TextAsset Config;
    [Tooltip("JSON file defining item locations for this scene")]
    public TextAsset Items;
    [Tooltip("Prefab used to create menu options")]
    public CurvedSprite MenuTemplate;
    [Tooltip("Front hemisphere")]
    public CurvedPlane Foreground;

    public Transform FloorMenu;

    public ParticleSystem Cards;
    public Button GazeButton;
    public Button VRButton;
    public BuyMenu BuyScreen;

    public AudioSource Music;
    public Transform Background;
    /// <summary>
    /// Set by the first transition started from DoCardEffect or StartGame, and blocks any later
    /// one.
    /// </summary>
    bool Started;

    Fader Fader;
    PlatformSystem.IPlatform Platform;

    /// <summary>
    /// Maps a sprite name to a mission, from the config's caseToMission section. It decides both
    /// which items are shown and what a click starts.
    /// </summary>
    Dictionary<string, GameBase.eUnlockMission> caseToLevelMap;
    /// <summary>
    /// Maps a mission to the scene name that ReallyStartLevel loads.
    /// </summary>
    Dictionary<GameBase.eUnlockMission, string> missionToStartLevel;
    /// <summary>
    /// Whether a mission must be bought through BuyScreen before it starts.
    /// </summary>
    Dictionary<GameBase.eUnlockMission, bool> requirePurchase;

    void Awake()
    {
        Background.gameObject.SetActive(false);
        // On first run, records Mission1 as current and stores 1 under its name so Initialize's
        // unlock scan counts it.
        if (PlayerPrefs.GetString("CurrentMission") == string.Empty)
        {
            PlayerPrefs.SetString("CurrentMission", GameBase.eUnlockMission.Mission1.ToString());
            PlayerPrefs.SetInt(GameBase.eUnlockMission.Mission1.ToString(), 1);
        }

        // Everything below waits for the platform, and the callback receives the platform instance
        // m.
        PlatformSystem.PlatformManager.IsReady(m =>
        {
            var cams = m.Camera.Root.GetComponentsInChildren<Camera>(true);
            int overlay = 1 << UnityEngine.LayerMask.NameToLayer("Overlay");
            int reticle = 1 << UnityEngine.LayerMask.NameToLayer("Reticle");
            // Render cameras whose culling mask includes the Overlay layer are deactivated, and
            // every head camera also draws the Reticle layer.
            foreach (var cam in cams)
            {
                if (m.Camera.IsRenderCamera(cam))
                {
                    if ((cam.cullingMask & overlay) != 0)
                        cam.gameObject.SetActive(false);
                }
            }
            cams = m.Camera.Head.GetComponentsInChildren<Camera>();
            foreach (var cam in cams)
            {
                cam.cullingMask |= reticle;
            }

            var effect = Cards.GetComponent<CardEffect>();
            effect.Hide();

            var phys = GameObject.FindObjectsOfType<UnityEngine.EventSystems.PhysicsRaycaster>();

            // Both handlers are mapped before ApplyAllValues so the stored gaze and VR settings
            // are pushed into them and the button labels match at startup.
            GameStateManager.Map("GazeClick",
            val =>
            {
                GazeSystem.GazeClick.GazeClickEnabled = val;
                if (GazeButton != null)
                {
                    if (val)
                    {
                        GazeButton.GetComponentInChildren<Text>().text = "Gaze Enabled";
                    }
                    else
                    {
                        GazeButton.GetComponentInChildren<Text>().text = "Gaze Disabled";
                    }
                }
            });

            GameStateManager.Map("VRMode",
            val =>
            {
                m.System.VRModeEnabled = val;
                if (VRButton != null)
                {
                    if (val)
                    {
                        VRButton.GetComponentInChildren<Text>().text = "Disable VR";
                    }
                    else
                    {
                        VRButton.GetComponentInChildren<Text>().text = "Enable VR";
                    }
                }
            });

            // Raycasters stay off until the fade-in completes, so nothing can be clicked while the
            // menu is still appearing.
            SetItemsEnabled(phys, false);
            GameStateManager.ApplyAllValues();

            // Must be set before Initialize, whose done callback is called synchronously and reads
            // Platform.Camera.Fader.
            Platform = m;

            Initialize(Config.text, Items.text, level =>
            {
                Background.gameObject.SetActive(true);
                Fader = Platform.Camera.Fader;
                Fader.FadeIn(1f, () =>
                {
                    SetItemsEnabled(phys, true);
                });
            });
        });
    }

    /// <summary>
    /// Moves an item's sphere collider. It takes the unit direction from the head to the current
    /// center and lengthens the distance by distOffset. It rotates the direction azal.x degrees
    /// about world up, then azal.y degrees about the horizontal axis perpendicular to it. The
    /// scaled result becomes the new center, with the given radius. For a center 4 units away and a
    /// distOffset of 1, the new center is the rotated unit direction scaled to 5.
    /// </summary>
    void AdjustAngle(float radius, float distOffset, Vector2 azal, CurvedSprite item)
    {
        var sphere = item.GetComponent<SphereCollider>();
        var dir = sphere.center - PlatformSystem.PlatformManager.Instance.Platform.Camera.Head.position;

        var distance = dir.magnitude;
        dir /= distance;
        distance += distOffset;
        var right = Quaternion.AngleAxis(azal.x, Vector3.up) * dir;
        var up = Vector3.Cross(Vector3.up, right);

        right = Quaternion.AngleAxis(azal.y, up) * right;

        right *= distance;
        sphere.center = right;
        sphere.radius = radius;
    }

    /// <summary>
    /// Parses the config into the three mission maps and the item layout into a Level, then finds
    /// the highest unlocked mission. It spawns a menu sprite for each item whose name maps to a
    /// mission no later than that one, and finally calls done with the Level synchronously.
    /// </summary>
    void Initialize(string configText, string json, Action<GameBase.Level> done)
    {
        var config = Json.Deserialize(configText) as Dictionary<string, object>;
        // Each enum parse passes Mission1 as the fallback value.
        caseToLevelMap = Utils.Create.Dictionary<string, GameBase.eUnlockMission, string>(config, "caseToMission", o => Utils.Parse.Enum<GameBase.eUnlockMission>(o.ToString(), GameBase.eUnlockMission.Mission1));

        missionToStartLevel = Utils.Create.Dictionary<GameBase.eUnlockMission, string, string, object>(config, "missionToLevel", o => o.ToString(), p => Utils.Parse.Enum<GameBase.eUnlockMission>(p.ToString(), GameBase.eUnlockMission.Mission1));
        requirePurchase = Utils.Create.Dictionary<GameBase.eUnlockMission, string, bool, object>(config, "requireUnlock", o => (bool)o, p => Utils.Parse.Enum<GameBase.eUnlockMission>(p.ToString(), GameBase.eUnlockMission.Mission1));
        var items = Json.Deserialize(json) as Dictionary<string, object>;
        var map = new GameBase.Level(items);

        var files = Enum.GetValues(typeof(GameBase.eUnlockMission))
            .Cast<GameBase.eUnlockMission>();

        // Walks missions in enum order and stops at the first one with no nonzero PlayerPrefs
        // entry. Top is the last mission before it, or Mission1 if there is none. With Mission1
        // and Mission2 set to 1 and Mission3 unset, top is Mission2.
        var top = GameBase.eUnlockMission.Mission1;
        foreach (var f in files)
        {
            // Find first mission not completed
            if (UnityEngine.PlayerPrefs.GetInt(f.ToString(), 0) == 0)
            {
                break;
            }
            top = f;
        }

        foreach (var item in map.Items)
        {
            GameBase.eUnlockMission flag;
            var path = item.Sprite;
            var collider = true;
            // A files- prefix marks a non-collidable sprite. The prefix is stripped only for the
            // mission lookup, while the texture path and object name keep the full sprite name.
            if (path.StartsWith("files-"))
            {
                collider = false;
                path = path.Substring("files-".Length);
            }
            if (caseToLevelMap.TryGetValue(path, out flag) && flag <= top)
            {
                GameBase.Item thisItem = item;
                CurvedSprite menuItem = Instantiate(MenuTemplate);
                // Callback given to the sprite. For items with a positive radius, it swaps the
                // mesh collider for a sphere at the mesh bounds center, keeping its enabled state.
                // AdjustAngle then repositions that sphere using half the item radius.
                menuItem.OnInitialized = o =>
                {
                    if (thisItem.Radius > 0)
                    {
                        var mesh = o.GetComponent<MeshCollider>();
                        var collidable = mesh.enabled;
                        var center = mesh.sharedMesh.bounds.center;
                        Destroy(mesh);
                        var sphere = o.gameObject.AddComponent<SphereCollider>();
                        sphere.center = center;
                        AdjustAngle(item.Radius / 2, item.DistOffset, item.Offset, o);
                        sphere.enabled = collidable;
                    }
                };
                menuItem.Collidable = collider;
                var option = menuItem.GetComponent<MainMenuOption>();
                option.OnClick += HandleClick;
                var texPath = "Item Sprites/" + map.SpriteLocation + "/" + item.Sprite;
                menuItem.Sprite = UnityEngine.Resources.Load<Texture>(texPath);

                menuItem.NormalizedSize = item.Size;
                menuItem.NormalizedPosition = item.Position;
                menuItem.Projection = Foreground;
                // Position.z doubles as the sprite's Bias.
                menuItem.Bias = item.Position.z;
                menuItem.Color = new Color(1f, 1f, 1f, item.Opacity);
                menuItem.transform.SetParent(transform, false);
                menuItem.gameObject.name = item.Sprite;

                menuItem.gameObject.SetActive(true);
                // Overlay items are shown but never receive clicks, since their collider is
                // disabled.
                if (item.Type == GameBase.Item.eType.overlay)
                {
                    var col = menuItem.GetComponent<Collider>();
                    if (col)
                    {
                        col.enabled = false;
                    }
                }
            }
        }

        done(map);
    }

    /// <summary>
    /// Toggles Collidable on every option sprite, inactive ones included.
    /// </summary>
    void SetSpritesEnabled(bool flag)
    {
        var options = GetComponentsInChildren<MainMenuOption>(true);
        foreach (var option in options)
        {
            var item = option.GetComponent<CurvedSprite>();
            item.Collidable = flag;
        }
    }

    /// <summary>
    /// The object name is the lookup key, so names not in caseToLevelMap are logged and ignored.
    /// </summary>
    void HandleClick(MainMenuOption option)
    {
        Debug.Log(option.name);
        GameBase.eUnlockMission flag;
        if (caseToLevelMap.TryGetValue(option.name, out flag))
        {
            StartLevel(flag);
        }
    }

    /// <summary>
    /// Scales volume linearly from its start value toward zero over time seconds. Because curTime
    /// is clamped, the volume holds at zero once time is reached. With a time of 3 and a start
    /// volume of 1, volume is 0.5 after 1.5 seconds.
    /// </summary>
    IEnumerator Fade(AudioSource music, float time)
    {
        var curTime = 0f;
        var startVolume = music.volume;

        while (true)
        {
            music.volume = startVolume * (1 - curTime / time);
            curTime += Time.deltaTime;
            if (curTime > time)
            {
                curTime = time;
            }
            yield return null;
        }
    }

    /// <summary>
    /// Moves root by dir over time seconds with SmoothStep easing. Clamping cur makes the final
    /// frame land exactly on start plus dir. Halfway through an 8 second move, SmoothStep gives
    /// 0.5, so root is halfway there.
    /// </summary>
    IEnumerator Move(Transform root, Vector3 dir, float time)
    {
        var cur = 0f;
        var start = root.position;
        while (cur < time)
        {
            cur += Time.deltaTime;
            if (cur > time)
            {
                cur = time;
            }
            root.position = start + dir * Mathf.SmoothStep(0f, 1f, cur / time);
            yield return null;
        }
    }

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
    /// Sprites stop taking clicks first, so a second pick can't start while the purchase or
    /// transition runs. A failed purchase turns them back on.
    /// </summary>
    void StartLevel(GameBase.eUnlockMission flag)
    {
        SetSpritesEnabled(false);
        if (!requirePurchase[flag])
        {
            ReallyStartLevel(flag);
        }
        else
        {
            BuyScreen.PurchaseUnlock(success =>
            {
                if (success)
                {
                    ReallyStartLevel(flag);
                }
                else
                {
                    SetSpritesEnabled(true);
                }
            });
        } 
    }

    /// <summary>
    /// Loads the mission's scene only after the card effect sequence completes, and hides the cards
    /// when the load callback fires.
    /// </summary>
    void ReallyStartLevel(GameBase.eUnlockMission flag)
    {
        DoCardEffect(() =>
        {
            var mission = missionToStartLevel[flag];
            StartCoroutine(Utils.Load.SceneAsync(mission, () =>
            {
                Cards.GetComponent<CardEffect>().Hide();
            }));
        });
    }

    /// <summary>
    /// Starts the card ramp-up and a 3 second music fade, and after 5 seconds a 3 second screen
    /// fade-out. Done runs when the second of the two finish callbacks arrives, from either the
    /// card effect or the fade-out, in either order. If a transition has already started, nothing
    /// happens and done is not called.
    /// </summary>
    void DoCardEffect(Action done)
    {
        if (!Started)
        {
            Started = true;
            var effect = Cards.GetComponent<CardEffect>();
            int count = 0;
            Action finish = () =>
            {
                count++;
                if (count == 2)
                    done();
            };

            effect.OnFinished = finish;
            effect.RampUp();
            StartCoroutine(Fade(Music, 3f));
            Utils.Wait.For(5f, () =>
            {
                Fader.FadeOut(3f, finish);
            });
        }
    }

    /// <summary>
    /// Variant of DoCardEffect for a location root. It hides the root's start button and slides the
    /// root 80 percent of the way toward the main camera over 8 seconds. Once both finish callbacks
    /// arrive, it loads the scene named by the LocationController's UnlockFlag.
    /// </summary>
    public void StartGame(Transform root)
    {
        if (!Started)
        {
            var dir = (Camera.main.transform.position - root.position) * 0.8f;

            var loc = root.GetComponentInChildren<LocationController>();
            var start = root.GetComponentInChildren<Button>();
            start.gameObject.SetActive(false);

            Started = true;
            var effect = Cards.GetComponent<CardEffect>();
            int count = 0;
            Action finish = () =>
            {
                count++;
                if (count == 2)
                    StartCoroutine(Utils.Load.SceneAsync(
                        loc.UnlockFlag.ToString(), effect.Hide));
            };

            effect.OnFinished = finish;
            effect.RampUp();
            StartCoroutine(Fade(Music, 3f));
            Utils.Wait.For(5f, () =>
            {
                Fader.FadeOut(3f, finish);
            });
            StartCoroutine(Move(root, dir, 8f));
        }
    }

    /// <summary>
    /// Floor buttons are disabled before the transition so they can't be pressed again, and the app
    /// quits after the card effect.
    /// </summary>
    public void ExitGame()
    {
        var buttons = FloorMenu.GetComponentsInChildren<Button>();
        foreach (var button in buttons)
        {
            button.enabled = false;
        }
        DoCardEffect(() => Application.Quit());
    }

    /// <summary>
    /// Delegates to the platform captured in Awake.
    /// </summary>
    public void Recenter()
    {
        Platform.System.Recenter();
    }


    /// <summary>
    /// Asks GameStateManager to toggle VRMode, and the handler mapped in Awake applies the result
    /// and relabels VRButton.
    /// </summary>
    public void ToggleVR(Button button)
    {
        GameStateManager.Toggle("VRMode", true);
    }
    /// <summary>
    /// Same as ToggleVR for GazeClick, whose handler relabels GazeButton.
    /// </summary>
    public void ToggleGazeClick()
    {
        GameStateManager.Toggle("GazeClick", true);
    }
}
