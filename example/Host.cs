// The engine's part that a player and the editor would play: loads the first scene, runs frames of
// 1/30 s and reads commands: look NAME, click [NAME], wait SECONDS, show, quit.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Spine.Unity;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Commands run one at a time on the engine's own thread: each one finishes, including every frame
/// it steps, before the next input line is read.
/// </summary>
public static class Host
{
    /// <summary>
    /// Wait turns seconds into a whole number of steps of this length, and Start steps once with it
    /// so the scene it loads gets its first frame.
    /// </summary>
    public const float FrameTime = 1f / 30f;
    /// <summary>
    /// Every line the commands print, including the echo of each command, goes here; it starts as
    /// the console and can be replaced to capture the output.
    /// </summary>
    public static TextWriter Out = Console.Out;
    /// <summary>
    /// Set by the quit command and cleared by Start; Run stops reading once it is set, just as it
    /// does when the engine reports that the game has quit.
    /// </summary>
    static bool stopped;

    public static void Start()
    {
        // The engine is reset before the scene builders are registered, so the registration below
        // is the one used when "Main Menu New" loads.
        Engine.Reset();
        stopped = false;
        Scenes.Register();
        SceneManager.LoadScene("Main Menu New");
        Engine.Step(FrameTime);
    }

    public static void Run(TextReader input)
    {
        string line;
        // Input ends at end of stream, at a quit command or when the game itself quits.
        while (!stopped && !Engine.HasQuit && (line = input.ReadLine()) != null)
            Execute(line);
    }

    public static void Execute(string line)
    {
        line = line.Trim();
        // Blank lines and lines starting with # are skipped without an echo, so a command script
        // can carry its own notes.
        if (line.Length == 0 || line.StartsWith("#"))
            return;
        Out.WriteLine("> " + line);
        var space = line.IndexOf(' ');
        var command = space < 0 ? line : line.Substring(0, space);
        // The command is the text up to the first space and the argument is the trimmed rest, so
        // "click   Door " gives command "click" and argument "Door".
        var arg = space < 0 ? "" : line.Substring(space + 1).Trim();
        float seconds;
        // look needs a name, while click accepts an empty one and then uses whatever is already
        // gazed at; wait needs an invariant-format number, so "wait 1.5" works and "wait" or "wait
        // abc" falls through to unknown command.
        if (command == "look" && arg != "") Look(arg);
        else if (command == "click") Click(arg);
        else if (command == "wait" && float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds)) Wait(seconds);
        else if (command == "show") Show();
        else if (command == "quit") stopped = true;
        else Out.WriteLine("unknown command: " + line);
        // Checked after every command, so the command that made the game quit is the one whose
        // output reports it.
        if (Engine.HasQuit)
            Out.WriteLine("the game has quit");
    }

    /// <summary>The first active object of that name, depth first.</summary>
    public static GameObject Find(string name)
    {
        // FindObjectsOfType returns only active objects, and the first one whose name matches
        // wins, so with duplicate names the order of that search decides.
        return UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).FirstOrDefault(g => g.name == name);
    }

    public static bool Look(string name)
    {
        var target = Find(name);
        if (target == null)
        {
            Out.WriteLine("nothing called " + name + " is in view");
            return false;
        }
        // For a curved sprite the head aims at the sprite's center, moved from local into world
        // space; any other object is aimed at by its position.
        var sprite = target.GetComponent<CurvedSprite>();
        var point = sprite != null ? target.transform.TransformPoint(sprite.Center) : target.transform.position;
        PlatformSystem.PlatformManager.Instance.Platform.Camera.Head.LookAt(point);
        // The gaze is set after the head turns, so a following click or show sees this object as
        // the gaze target.
        EventSystem.Gaze(target);
        return true;
    }

    public static void Click(string name)
    {
        // With a name, the click first looks at that object and gives up, having already printed
        // why, when nothing of that name is found.
        if (name != "" && !Look(name))
            return;
        var target = EventSystem.Gazed;
        if (target == null)
            Out.WriteLine("nothing is gazed at");
        else if (!EventSystem.Click())
            Out.WriteLine(target.name + " does not take the click");
    }

    public static void Wait(float seconds)
    {
        // Frames are rounded up, and the 0.001 keeps exact multiples from gaining a frame through
        // float error: wait 1 gives 30 steps, wait 0.05 gives 1.5 and so 2 steps, and zero or a
        // negative time gives none; the loop also ends early once the game quits.
        for (int i = Mathf.CeilToInt(seconds / FrameTime - 0.001f); i > 0 && !Engine.HasQuit; i--)
            Engine.Step(FrameTime);
    }

    /// <summary>Prints what the player would see: the screen, then every active object worth naming.</summary>
    public static void Show()
    {
        var platform = PlatformSystem.PlatformManager.Instance.Platform;
        // Alpha 1 or more is reported as black, 0 or less as clear, and anything between as
        // fading.
        var fade = platform.Camera.Fader.Alpha;
        var gazed = EventSystem.Gazed;
        Out.WriteLine(string.Format(CultureInfo.InvariantCulture, "scene {0}; screen {1}; VR mode {2}; gaze click {3}; head facing {4}; gazing at {5}",
            SceneManager.GetActiveScene().name, fade >= 1f ? "black" : fade <= 0f ? "clear" : "fading", platform.System.VRModeEnabled ? "on" : "off",
            GazeSystem.GazeClick.GazeClickEnabled ? "on" : "off", platform.Camera.Head.forward, gazed != null ? gazed.name : "nothing"));
        // Objects for which Describe returns null are left out of the list.
        foreach (var t in UnityEngine.Object.FindObjectsOfType<Transform>())
        {
            var text = Describe(t.gameObject);
            if (text != null)
                Out.WriteLine("  " + text);
        }
    }

    /// <summary>
    /// The component checks run in a fixed order, and the first that matches decides the line, so
    /// an object with both a CurvedSprite and a Button is listed as a sprite; null means the object
    /// is not worth naming.
    /// </summary>
    static string Describe(GameObject go)
    {
        var name = go.name;
        var group = go.GetComponent<CanvasGroup>();
        // The alpha suffix appears only when a CanvasGroup is partly transparent, and only button
        // lines and plain named objects carry it.
        var faded = group != null && group.alpha < 1f ? string.Format(CultureInfo.InvariantCulture, " (alpha {0:0.00})", group.alpha) : "";
        var plane = go.GetComponent<CurvedPlane>();
        if (plane != null)
            return string.Format(CultureInfo.InvariantCulture, "backdrop {0}: {1} degrees wide, {2} vertices", name, plane.Angle, go.GetComponent<MeshFilter>().sharedMesh.vertices.Length);
        var sprite = go.GetComponent<CurvedSprite>();
        if (sprite != null)
        {
            var col = go.GetComponent<Collider>();
            var kind = go.GetComponent<MainMenuOption>() != null ? "picture" : go.GetComponent<GazableSprite>() != null ? "item" : "overlay";
            // Angles come from the world-space center: Atan2(x, z) gives the bearing right of
            // forward and Asin(y / length) the elevation, so a center at (1, 0, 1) gives 45 right
            // and 0 up; adding 0.0 turns a rounded -0 into 0, so it never prints as "-0".
            var center = go.transform.TransformPoint(sprite.Center);
            // The opacity is the material's, which the sprite sets from its Color as it renders.
            return string.Format(CultureInfo.InvariantCulture, "{0} {1} at {2:0} degrees right, {3:0} up{4} opacity {5:0.00}", kind, name,
                Math.Round(Math.Atan2(center.x, center.z) * 180 / Math.PI) + 0.0, Math.Round(Math.Asin(center.y / center.magnitude) * 180 / Math.PI) + 0.0,
                col == null || !col.enabled ? " (not clickable)" : col is SphereCollider ? " (sphere collider)" : "", go.GetComponent<Renderer>().sharedMaterial.color.a);
        }
        // A slot counts as found when its image is pure green; the picture size is the scale of
        // its inner image, and the effect count includes every particle system under the slot.
        var slot = go.GetComponent<InventorySlot>();
        if (slot != null)
            return string.Format(CultureInfo.InvariantCulture, "slot: {0}{1}, picture {2:0.00} x {3:0.00}, {4} found effects", slot.Item == null ? "empty" : slot.Item.Name,
                go.GetComponent<Image>().color == Color.green ? " (found)" : "", slot.ObjectImage.transform.localScale.x, slot.ObjectImage.transform.localScale.y,
                go.GetComponentsInChildren<ParticleSystem>().Length);
        // Objects that turn to face the viewer are shown only by their forward direction.
        if (go.GetComponent<FaceForward>() != null || go.GetComponent<FaceForwardInventory>() != null)
            return name + " facing " + go.transform.forward;
        var light = go.GetComponent<Light>();
        if (light != null)
            return string.Format(CultureInfo.InvariantCulture, "light {0}: hue {1:0.000}", name, Utils.Graphics.HSBColor.FromColor(light.color).h);
        var button = go.GetComponent<Button>();
        if (button != null)
            return "button [" + name + ": " + go.GetComponentInChildren<Text>().text + "]" + (button.enabled ? "" : " (off)") + faded;
        var hint = go.GetComponent<HintController>();
        if (hint != null)
            return "hint card " + name + " (" + go.GetComponent<Animator>().CurrentState + ", glow " + (hint.Enabled ? "on" : "off") + ") at " + go.transform.position;
        var skeleton = go.GetComponent<SkeletonAnimation>();
        // The skeleton sits on a child node, so the actor is named after its parent; a null
        // animation name prints as stopped.
        if (skeleton != null)
            return "actor " + go.transform.parent.name + " (animation " + (skeleton.AnimationName ?? "stopped") + ")";
        var cards = go.GetComponent<CardEffect>();
        if (cards != null)
            return go.GetComponent<ParticleSystem>().isPlaying ? string.Format(CultureInfo.InvariantCulture, "card effect playing, {0:0} of {1} cards a second",
                go.GetComponent<ParticleSystem>().emission.rate.constant, cards.MaxParticles) : "card effect stopped";
        var music = go.GetComponent<AudioSource>();
        if (music != null)
            return string.Format(CultureInfo.InvariantCulture, "music volume {0:0.00}", music.volume);
        var location = go.GetComponent<LocationController>();
        if (location != null)
            return string.Format(CultureInfo.InvariantCulture, "location {0}: {1} (_Level {2:0.00})", location.UnlockFlag,
                location.LockImage.gameObject.activeSelf ? "locked" : "open", location.Background.material.GetFloat("_Level"));
        // The location's own line already covers its lock, picture and start button, so its direct
        // children are left out.
        if (go.transform.parent != null && go.transform.parent.GetComponent<LocationController>() != null)
            return null;
        var label = go.GetComponent<Text>();
        // Labels inside buttons are skipped because the button line already shows their text, and
        // empty labels are skipped as well.
        if (label != null && label.text != "" && go.transform.parent.GetComponent<Button>() == null)
            return name + ": \"" + label.text + "\"";
        // Any remaining images and the end-of-level, buy and finish menus are printed by name
        // alone, with their alpha when faded.
        if (go.GetComponent<Image>() != null || go.GetComponent<CompleteMenu>() != null || go.GetComponent<FailMenu>() != null || go.GetComponent<FinishGameMenu>() != null || go.GetComponent<BuyMenu>() != null)
            return name + faded;
        return null;
    }
}
