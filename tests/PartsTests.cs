/*
 * These tests start the game through the Play base class, drive it with host commands such as
 * wait, click and look, and check scene objects found by name. Each test opens the menu with Start
 * or the MagicShop level with StartLevel before looking anything up.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class PartsTests : Play
{
    [Fact]
    public void ItemsSitWhereTheirDataPutsThemOnTheCurvedBackdrop()
    {
        StartLevel("MagicShop");
        Assert.Equal(33 * 17, Find<MeshFilter>("Backdrop").sharedMesh.vertices.Length);
        // Lamp is at x 0.2 of a 120 degree backdrop: 36 degrees to the left of straight ahead.
        var lamp = Find<GazableSprite>("Lamp").Center;
        // Atan2(x, z) measures yaw from +z, negative to the left: the left edge sits at -60, and
        // 0.2 × 120 = 24 brings it to -36.
        Assert.Equal(-36.0, Math.Atan2(lamp.x, lamp.z) * 180 / Math.PI, 0);
        Assert.InRange(lamp.magnitude, 990f, 1010f);
        // The collider must share the renderer's mesh instance, not an equal copy.
        Assert.Same(Find<MeshFilter>("Lamp").sharedMesh, Find<MeshCollider>("Lamp").sharedMesh);
    }

    [Fact]
    public void ASlotFitsItsItemsPictureInASquareKeepingItsShape()
    {
        StartLevel("MagicShop");
        SkipDialogue();
        var slot = UnityEngine.Object.FindObjectOfType<InventorySlot>();
        slot.Insert(Find<GazableSprite>("Wand"));
        // The wide wand keeps x at 1 and shrinks y by its height-to-width ratio; comparing
        // ToString forms compares rounded components, not exact floats.
        Assert.Equal(new Vector3(1f, 18f / 104.7f, 1f).ToString(), slot.ObjectImage.transform.localScale.ToString());
        slot.Insert(Find<GazableSprite>("Candle"));
        // The tall candle is the reverse: y stays 1 and x shrinks.
        Assert.Equal(new Vector3(41.88f / 72f, 1f, 1f).ToString(), slot.ObjectImage.transform.localScale.ToString());
    }

    [Fact]
    public void TheCardsRampUpToTheirCapAndTheCaseWaitsForThem()
    {
        Start();
        var cards = Find<CardEffect>("Cards");
        var particles = cards.GetComponent<ParticleSystem>();
        Assert.False(particles.isPlaying);
        // Rate 5 and acceleration 5 give 5t + 2.5t² cards a second: 20 at 2 s, and 300 only at 10 s,
        // after the screen has faded out at 8 s.
        cards.MaxParticles = 300;
        Do("wait 1.5", "click Case1", "wait 2");
        Assert.Equal(20.0, particles.emission.rate.constant, 0);
        // Nine seconds after the click, the case has faded to the menu.
        Do("wait 7");
        Assert.Equal("Main Menu New", Scene);
        // At 10.5 s the uncapped rate would be 52.5 + 275.6 ≈ 328, so an exact 300 shows the cap
        // held; the level then reloads.
        Do("wait 1.5");
        Assert.Equal(300f, particles.emission.rate.constant);
        Assert.Equal("MagicShop", Scene);
    }

    [Fact]
    public void ASettingIsOnUntilStoredAndOnlyAStoredOneCountsAsOn()
    {
        // A stored 2 reads as off, while gaze click, never stored, starts on.
        PlayerPrefs.SetInt("GS_NYSM2_VRMode", 2);
        Host.Start();
        Assert.True(GazeSystem.GazeClick.GazeClickEnabled);
        Assert.False(PlatformSystem.PlatformManager.Instance.Platform.System.VRModeEnabled);
        Assert.Equal("Enable VR", Find("VR Button").GetComponentInChildren<Text>().text);
    }

    [Fact]
    public void DialogueShowsTheKeyWhereTheLanguageHasNoLine()
    {
        StartLevel("MagicShop");
        // A missing line returns its key unchanged.
        Assert.Equal("magicshop.prolog.9", Localize.Instance.GetString("magicshop.prolog.9"));

        Start();
        var chinese = new GameObject("Localizer").AddComponent<Localize>();
        chinese.Language = Localize.eLanguage.Chinese;
        // The localizer must survive the load so the level reads Chinese.
        UnityEngine.Object.DontDestroyOnLoad(chinese);
        SceneManager.LoadScene("MagicShop");
        Do("wait 1.1");
        Assert.Equal("magicshop.prolog.1", Find<Text>("Line").text);
    }

    [Fact]
    public void MenusTurnWithTheHeadAndTheLampAndSmokeKeepChanging()
    {
        StartLevel("MagicShop");
        SkipDialogue();
        var head = PlatformSystem.PlatformManager.Instance.Platform.Camera.Head;
        Do("look Candle", "wait 0.1");
        var ground = Find("Ground Menu").transform.forward;
        Assert.Equal(0.0, ground.y, 3);
        // The menu faces the head's forward flattened to horizontal: for a unit vector with y 0.6
        // and x 0.4, the horizontal length is 0.8, giving x 0.5.
        Assert.Equal(head.forward.x / Math.Sqrt(1 - head.forward.y * head.forward.y), ground.x, 3);

        Do("look Slots", "wait 0.1");
        var inventory = Find("Inventory").transform.forward;
        var lift = Math.Acos(Vector3.Dot(inventory, head.forward)) * 180 / Math.PI;
        // The inventory tilts at most 7.5 degrees above the gaze.
        Assert.True(inventory.y > head.forward.y && lift <= 7.5 + 1e-3, "lift " + lift);

        var light = Find<Light>("Lamp Light");
        var smoke = Find<CurvedSprite>("Smoke");
        var before = (light.color, smoke.Color.a);
        Do("wait 0.3");
        Assert.NotEqual(before.Item1, light.color);
        Assert.InRange(Utils.Graphics.HSBColor.FromColor(light.color).h, 0.071f, 0.1f);
        Assert.NotEqual(before.Item2, smoke.Color.a);
        // The smoke's colour must reach its shared material, not just the component.
        Assert.Equal(smoke.Color, smoke.GetComponent<MeshRenderer>().sharedMaterial.color);
    }
}
