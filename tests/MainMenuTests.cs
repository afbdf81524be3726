/*
 * Drives the main menu through the Play base class. The tests check which cases appear for the
 * stored mission progress, when clicks start being accepted, and the gaze and VR settings,
 * including whether they survive a second Host.Start. They also cover gaze-dwell clicking, loading
 * a case's level with and without the purchase, map locations and the exit sequence. Tests set
 * PlayerPrefs or the store's paid flag before starting, then alternate command strings with checks
 * of named objects, the Log text, the current Scene and Engine.HasQuit.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class MainMenuTests : Play
{
    [Fact]
    public void MenuOpensWithTheUnlockedCasesAndTakesClicksOnlyAfterTheFadeIn()
    {
        Start();
        // With no stored progress only Case1 shows; its files collider is off while the files
        // sprite stays on.
        Assert.NotNull(Find("Case1"));
        Assert.Null(Find("Case2"));
        Assert.False(Find<Collider>("files-Case1").enabled);
        Assert.True(Find<CurvedSprite>("files-Case1").enabled);
        // Casting to object makes Assert.Null check the plain reference rather than the fake-null
        // rule of UnityEngine.Object, so the component must be truly absent.
        Assert.Null(Find("Case1").GetComponent<MeshCollider>() as object);
        Assert.Equal(30f, Find<SphereCollider>("Case1").radius);

        // A click before the 1.5 s fade-in leaves no log entry; the same click after it logs
        // Case1.
        Do("click Case1");
        Assert.DoesNotContain("log: Case1", Log.ToString());
        Do("wait 1.5", "click Case1");
        Assert.Contains("log: Case1", Log.ToString());
    }

    [Fact]
    public void ACasePastTheFirstLockedMissionStaysHidden()
    {
        // Mission1 is left unset, so Case2 must stay hidden even though Mission2 is marked
        // unlocked and current.
        PlayerPrefs.SetString("CurrentMission", "Mission2");
        PlayerPrefs.SetInt("Mission2", 1);
        Start();
        Assert.Null(Find("Case2"));
    }

    [Fact]
    public void SettingsFlipRelabelReachTheirUsersAndLastAcrossARestart()
    {
        Host.Start();
        var platform = PlatformSystem.PlatformManager.Instance.Platform;
        Do("click Gaze Button", "click VR Button");
        Assert.False(GazeSystem.GazeClick.GazeClickEnabled);
        Assert.False(platform.System.VRModeEnabled);

        // The second Host.Start acts as a restart: both settings turned off before it must come
        // back off, with their buttons relabeled, and the platform is looked up again rather than
        // reused.
        Host.Start();
        platform = PlatformSystem.PlatformManager.Instance.Platform;
        Assert.Equal("Gaze Disabled", Find("Gaze Button").GetComponentInChildren<Text>().text);
        Assert.Equal("Enable VR", Find("VR Button").GetComponentInChildren<Text>().text);
        Assert.False(GazeSystem.GazeClick.GazeClickEnabled);
        Assert.False(platform.System.VRModeEnabled);

        // Looking at Case1 and then recentering leaves the head's forward z at 1 to three
        // decimals.
        Do("look Case1", "click Recenter Button");
        Assert.Equal(1f, platform.Camera.Head.forward.z, 3);
    }

    [Fact]
    public void GazeClickClicksWhatThePlayerDwellsOnOnce()
    {
        Host.Start();
        // Dwelling 1.5 s on the VR button turns VR on, one more second finds it off, and five more
        // leave it off, so the dwell does not keep toggling.
        Do("look VR Button", "wait 1.5");
        Assert.True(PlatformSystem.PlatformManager.Instance.Platform.System.VRModeEnabled);
        Do("wait 1");
        Assert.False(PlatformSystem.PlatformManager.Instance.Platform.System.VRModeEnabled);
        Do("wait 5");
        Assert.False(PlatformSystem.PlatformManager.Instance.Platform.System.VRModeEnabled);

        // With gaze click switched off, 3 s of looking at the VR button leaves VR off.
        Do("click Gaze Button", "look VR Button", "wait 3");
        Assert.False(PlatformSystem.PlatformManager.Instance.Platform.System.VRModeEnabled);
    }

    [Fact]
    public void AFreeCasePlaysTheCardsAndFadesThenLoadsItsStartLevel()
    {
        Start();
        // Four seconds after the click the menu scene is still loaded, with the cards playing, the
        // music silent and the case collider off; 5 s more loads MagicShop.
        Do("wait 1.5", "click Case1", "wait 4");
        Assert.Equal("Main Menu New", Scene);
        Assert.True(Find<ParticleSystem>("Cards").isPlaying);
        Assert.Equal(0f, Find<AudioSource>("Music").volume);
        Assert.False(Find<Collider>("Case1").enabled);
        Do("wait 5");
        Assert.Equal("MagicShop", Scene);
    }

    [Fact]
    public void ACaseThatNeedsThePurchaseLoadsOnlyWhenPaid()
    {
        // Both missions are marked so that Case2 shows; without payment the store logs "not paid",
        // the menu stays and the case collider is on again for another try.
        PlayerPrefs.SetInt("Mission2", 1);
        PlayerPrefs.SetInt("Mission1", 1);
        Start();
        Do("wait 1.5", "click Case2", "wait 9");
        Assert.Contains("store: unlock_cases not paid", Log.ToString());
        Assert.Equal("Main Menu New", Scene);
        Assert.True(Find<Collider>("Case2").enabled);

        // Once the store reports paid, the same click loads Penthouse.
        Billing.Store.SetPaid(true);
        Do("click Case2", "wait 9");
        Assert.Equal("Penthouse", Scene);
    }

    [Fact]
    public void AMapLocationOpensOnceVisitedFadesOnGazeAndStartsItsScene()
    {
        StartLevel("Bazaar");
        // After Bazaar has been visited and quit, Map Bazaar is present in the menu while no start
        // exists for MagicShop.
        Do("click Quit", "wait 5");
        Assert.Equal("Main Menu New", Scene);
        Assert.Null(Find("Start MagicShop"));
        var location = Find<LocationController>("Map Bazaar");

        // Gazing at the location drops the material's _Level to 0 and shows its start button;
        // looking away restores 1 and disables the button.
        Do("look Map Bazaar", "wait 1");
        Assert.Equal(0f, location.Background.material.GetFloat("_Level"));
        Assert.Equal(1f, Find<CanvasGroup>("Start Bazaar").alpha);
        Do("look Case1", "wait 1");
        Assert.Equal(1f, location.Background.material.GetFloat("_Level"));
        Assert.False(Find<Button>("Start Bazaar").enabled);

        var start = location.transform.position;
        Do("look Map Bazaar", "click Start Bazaar", "wait 4");
        // Starting the location moves it toward the origin before Bazaar loads.
        Assert.True(location.transform.position.magnitude < start.magnitude);
        Do("wait 5");
        Assert.Equal("Bazaar", Scene);
    }

    [Fact]
    public void ExitStopsTheFloorMenuPlaysTheExitSequenceAndQuits()
    {
        Start();
        // Exit disables the recenter button at once; the game has not quit 4 s later but has by 9
        // s.
        Do("wait 1.5", "click Exit Button");
        Assert.False(Find<Button>("Recenter Button").enabled);
        Do("wait 4");
        Assert.False(Engine.HasQuit);
        Do("wait 5");
        Assert.True(Engine.HasQuit);
    }
}
