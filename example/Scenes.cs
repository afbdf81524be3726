// The scenes as the editor would hold them, built in code: "Main Menu New" and one scene for each
// level. Templates are inactive; prefabs sit active under an inactive "Prefabs" object, outside the
// scene's play.
using System;
using Spine.Unity;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

public static class Scenes
{
    /// <summary>
    /// Each name serves as a scene name, a map location and a member name parsed into
    /// LocationController.eUnlockLeveltype, and it also names the level file under Levels/, so all
    /// four must agree.
    /// </summary>
    public static readonly string[] Levels = { "MagicShop", "Bazaar", "Penthouse" };

    public static void Register()
    {
        // Engine.Scenes maps a scene name to the method that builds it, so loading a scene by name
        // runs that builder.
        Engine.Scenes["Main Menu New"] = MainMenuScene;
        foreach (var level in Levels)
            Engine.Scenes[level] = () => LevelScene(level);
    }

    /// <summary>Stands in for an EventTrigger in the scene that passes gaze enter and exit on.</summary>
    public class HoverTrigger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        /// <summary>
        /// OnHover must be set before any pointer event arrives; it receives true on enter and
        /// false on exit.
        /// </summary>
        public Action<bool> OnHover;
        public void OnPointerEnter(PointerEventData eventData) { OnHover(true); }
        public void OnPointerExit(PointerEventData eventData) { OnHover(false); }
    }

    static void MainMenuScene()
    {
        var menu = new GameObject("Main Menu").AddComponent<MainMenu>();
        menu.Config = Resources.Load<TextAsset>("Config");
        menu.Items = Resources.Load<TextAsset>("Menu Items");
        // The menu template is inactive and carries MainMenuOption, which Host.Describe reports as
        // a picture.
        menu.MenuTemplate = SpriteTemplate("Menu Template", null, typeof(MainMenuOption));

        var background = Node("Background", null);
        menu.Background = background.transform;
        // The backdrop is built under Background and also serves as the menu's Foreground.
        menu.Foreground = Backdrop(background.transform);
        var map = Node("Map", background.transform);
        for (int i = 0; i < Levels.Length; i++)
        {
            var root = Node("Map " + Levels[i], map.transform);
            // Locations are spaced 2 units apart along x, so the three levels sit at x -2, 0 and
            // 2, one unit below eye level and four ahead.
            root.transform.localPosition = new Vector3(-2f + 2f * i, -1f, 4f);
            var location = root.AddComponent<LocationController>();
            // Enum.Parse throws if a level name is not a member of eUnlockLeveltype.
            location.UnlockFlag = (LocationController.eUnlockLeveltype)Enum.Parse(typeof(LocationController.eUnlockLeveltype), Levels[i]);
            location.LockImage = Node("Lock", root.transform).AddComponent<Image>();
            location.Background = Node("Picture", root.transform).AddComponent<Image>();
            // root is declared inside the loop, so each button's lambda starts the game at its own
            // location.
            location.Button = MakeButton("Start " + Levels[i], "Start", root.transform, () => menu.StartGame(root.transform));
            // Rate 2 means a full fade between alpha 0 and 1 takes half a second.
            location.Button.gameObject.AddComponent<CanvasFader>().Rate = 2f;
            // Gaze entering or leaving the location root reaches SetHovered through HoverTrigger.
            root.AddComponent<HoverTrigger>().OnHover = location.SetHovered;
        }

        var floor = Node("Floor Menu", null);
        floor.transform.localPosition = new Vector3(0f, -1.5f, 1f);
        floor.AddComponent<FaceForward>().tracking = true;
        menu.FloorMenu = floor.transform;
        menu.GazeButton = MakeButton("Gaze Button", "", floor.transform, menu.ToggleGazeClick);
        // The lambda reads menu.VRButton only when clicked, by which time this same assignment has
        // stored the button.
        menu.VRButton = MakeButton("VR Button", "", floor.transform, () => menu.ToggleVR(menu.VRButton));
        MakeButton("Recenter Button", "Recenter", floor.transform, menu.Recenter);
        MakeButton("Exit Button", "Exit", floor.transform, menu.ExitGame);

        menu.Cards = Cards();
        // The buy screen starts inactive; BuyMenu.PurchaseUnlock shows it only while the store is
        // asked.
        menu.BuyScreen = Node("Buy Menu", null, false).AddComponent<BuyMenu>();
        Node("Offer", menu.BuyScreen.transform).AddComponent<Text>().text = "Unlock every case";
        menu.Music = Node("Music", null).AddComponent<AudioSource>();
    }

    static void LevelScene(string name)
    {
        var main = new GameObject("Level").AddComponent<Main>();
        var root = main.transform;
        main.Items = Resources.Load<TextAsset>("Levels/" + name);
        // Prefabs is inactive, so templates and prefabs built under it do not run; copies made
        // from them are switched on by the code that uses them.
        var prefabs = Node("Prefabs", null, false).transform;
        main.SpriteTemplate = SpriteTemplate("Item Template", prefabs, typeof(GazableSprite));
        main.OverlayTemplate = SpriteTemplate("Overlay Template", prefabs, null);
        Node("Items", root).AddComponent<ItemRoot>();
        // The backdrop is marked with ForegroundRoot.
        Backdrop(root).gameObject.AddComponent<ForegroundRoot>();

        var inventory = Node("Inventory", root).AddComponent<Inventory>();
        inventory.transform.localPosition = new Vector3(0f, -0.8f, 1.5f);
        inventory.gameObject.AddComponent<FaceForwardInventory>();
        // SlotTemplate is the template for the slots, and 3 is how many there are.
        inventory.InventorySlots = 3;
        inventory.Container = Node("Slots", inventory.transform).transform;
        var slot = Node("Slot", prefabs).AddComponent<InventorySlot>();
        slot.gameObject.AddComponent<Image>();
        slot.ObjectImage = Node("Picture", slot.transform).AddComponent<RawImage>();
        slot.Effect = Node("Found Effect", prefabs).AddComponent<ParticleSystem>();
        // The found effect is set not to loop.
        slot.Effect.loop = false;
        inventory.SlotTemplate = slot;
        inventory.Success = new AudioClip { name = "success" };
        inventory.Failure = new AudioClip { name = "failure" };
        inventory.HintRoot = Node("Hint Dock", inventory.transform).transform;
        Node("Dock", inventory.HintRoot);
        inventory.HintLocation = Node("Hint Location", inventory.transform).transform;
        inventory.HintLocation.localPosition = new Vector3(0.6f, 0.8f, 0f);
        inventory.HintTimer = 20f;
        var card = Node("Hint Card", prefabs).AddComponent<HintController>();
        // The entry for the "Hint Card Use" state holds the pair 1 and "UseHint".
        card.GetComponent<Animator>().Events["Hint Card Use"] = (1f, "UseHint");
        card.gameObject.AddComponent<ParticleSystem>();
        card.gameObject.AddComponent<SphereCollider>();
        Node("Glow", card.transform).AddComponent<CanvasFader>().Rate = 2f;
        inventory.HintTemplate = card;

        // The dialogue canvas starts inactive.
        var dialogue = Node("Dialogue", root, false);
        dialogue.AddComponent<ActorRoot>();
        dialogue.AddComponent<CanvasGroup>();
        Node("Line", dialogue.transform).AddComponent<Text>();
        var actors = Node("Actors", dialogue.transform);
        actors.AddComponent<Actors>();
        foreach (var actor in new[] { "Inspector", "Witness" })
        {
            // Each actor is a node named after the speaker with a child named Skeleton, which is
            // why Host.Describe names an actor by its skeleton's parent; talk and idle are the two
            // animations added to it.
            var skeleton = Node("Skeleton", Node(actor, actors.transform).transform).AddComponent<SkeletonAnimation>();
            skeleton.skeleton.Data.Animations.Add(new Spine.Animation("talk"));
            skeleton.skeleton.Data.Animations.Add(new Spine.Animation("idle"));
        }
        // The Next button gets no listener here.
        MakeButton("Next", "Next", dialogue.transform, null);

        var menus = Node("Menus", root);
        menus.AddComponent<MenuRoot>();
        var complete = Node("Complete Menu", menus.transform, false).AddComponent<CompleteMenu>();
        // The end-of-level menus start with their faders switched off, so no fade runs until one
        // is switched on.
        complete.gameObject.AddComponent<CanvasFader>().enabled = false;
        complete.TitleRoot = Node("Title", complete.transform).transform;
        complete.ItemHeader = Node("Found Item Header", complete.transform).transform;
        complete.ItemHeader.gameObject.AddComponent<Text>().text = "You found";
        complete.ItemRoot = Node("Found Item", complete.transform).transform;
        complete.Continue = MakeButton("Continue", "Continue", complete.transform, null);
        complete.Exit = MakeButton("Exit", "Exit", complete.transform, null);
        var fail = Node("Fail Menu", menus.transform, false).AddComponent<FailMenu>();
        fail.gameObject.AddComponent<CanvasFader>().enabled = false;
        fail.TitleRoot = Node("Title", fail.transform).transform;
        Node("Message", fail.transform).AddComponent<Text>().text = "Time is up";
        fail.Replay = MakeButton("Replay", "Replay", fail.transform, null);
        fail.Exit = MakeButton("Exit", "Exit", fail.transform, null);
        var finish = Node("Finish Menu", menus.transform, false).AddComponent<FinishGameMenu>();
        // The finish menu starts fully transparent.
        finish.GetComponent<CanvasGroup>().alpha = 0f;
        Node("Message", finish.transform).AddComponent<Text>().text = "Every case is closed";
        finish.Exit = MakeButton("Exit", "Exit", finish.transform, null);

        var ground = Node("Ground Menu", root).AddComponent<GroundMenu>();
        ground.transform.localPosition = new Vector3(0f, -1.5f, 0.5f);
        ground.gameObject.AddComponent<FaceForward>().tracking = true;
        MakeButton("Pause", "Pause", ground.transform, ground.TogglePause);
        MakeButton("Quit", "Quit", ground.transform, ground.Quit);
        var timer = Node("Timer", root).AddComponent<Timer>();
        timer.Display = Node("Time", timer.transform).AddComponent<Text>();

        main.Cards = Cards();
        main.Music = Node("Music", null).AddComponent<AudioSource>();
        // The lamp is given two warm colors; Host prints the light's hue.
        Node("Lamp Light", null).AddComponent<FlickerLight>().Colors = new[] { new Color(1f, 0.8f, 0.5f), new Color(1f, 0.6f, 0.3f) };
    }

    /// <summary>
    /// SetParent with worldPositionStays false keeps the local position, rotation and scale as they
    /// are; a null parent leaves the object at the scene root.
    /// </summary>
    static GameObject Node(string name, Transform parent, bool active = true)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent, false);
        go.SetActive(active);
        return go;
    }

    /// <summary>
    /// With a null onClick the button has no listener; the label is always a child named Label.
    /// </summary>
    static Button MakeButton(string name, string label, Transform parent, UnityAction onClick)
    {
        var button = Node(name, parent).AddComponent<Button>();
        Node("Label", button.transform).AddComponent<Text>().text = label;
        if (onClick != null)
            button.onClick.AddListener(onClick);
        return button;
    }

    /// <summary>
    /// The template is built inactive so it never runs itself; behaviour, when given, is added
    /// alongside the sprite.
    /// </summary>
    static CurvedSprite SpriteTemplate(string name, Transform parent, Type behaviour)
    {
        var sprite = Node(name, parent, false).AddComponent<CurvedSprite>();
        sprite.SpriteMaterial = new Material();
        if (behaviour != null)
            sprite.gameObject.AddComponent(behaviour);
        return sprite;
    }

    static CurvedPlane Backdrop(Transform parent)
    {
        var plane = Node("Backdrop", parent).AddComponent<CurvedPlane>();
        // The backdrop's OriginalSize is 2094 by 600.
        plane.OriginalSize = new Vector2(2094f, 600f);
        plane._Material = new Material();
        return plane;
    }

    /// <summary>
    /// The same card effect is built for both the menu and every level; GetComponent returns the
    /// particle system on the CardEffect's object, here with MaxParticles 60, Rate 5 and Accel 5.
    /// </summary>
    static ParticleSystem Cards()
    {
        var cards = Node("Cards", null).AddComponent<CardEffect>();
        cards.MaxParticles = 60;
        cards.Rate = 5f;
        cards.Accel = 5f;
        return cards.GetComponent<ParticleSystem>();
    }
}
