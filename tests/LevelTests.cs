/*
 * Drives whole levels through the Play base class with command strings and checks what the scene
 * shows afterwards. The tests cover a level's items and prologue, finding listed against unlisted
 * items, the inventory instance, hint cards, the complete, finish and fail menus, pause, and
 * replaying a level. Each test starts a level by name and usually skips its dialogue. It then
 * alternates command batches with assertions on named objects, the Log text, PlayerPrefs and the
 * current Scene. Each wait duration sits just past the step the next assertion checks, so changing
 * an animation or timer length in the game can break these tests.
 */
using System.Linq;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LevelTests : Play
{
    [Fact]
    public void ALevelOpensLaysItsItemsFillsTheInventoryAndPlaysTheProlog()
    {
        var main = StartLevel("MagicShop");
        var items = main.GetComponentInChildren<ItemRoot>().GetComponentsInChildren<CurvedSprite>();
        // Eight curved sprites sit under the item root, and exactly one of them has no
        // GazableSprite.
        Assert.Equal(8, items.Length);
        Assert.Equal(7, items.Count(i => i.GetComponent<GazableSprite>() != null));
        Assert.False(Find<Collider>("Smoke").enabled);
        // Starting the level stores 1 under the level's own name in PlayerPrefs, and the fader
        // ends fully clear.
        Assert.Equal(1, PlayerPrefs.GetInt("MagicShop"));
        Assert.Equal(0f, PlatformSystem.PlatformManager.Instance.Platform.Camera.Fader.Alpha);

        Assert.Equal("Something was taken from this shop last night.", Find<Text>("Line").text);
        Do("wait 0.5");
        Assert.Equal("talk", Find("Inspector").GetComponentInChildren<SkeletonAnimation>().AnimationName);
        // A click on an item while the prologue runs must leave no sound entry in the log, so
        // items are not yet clickable during the dialogue.
        Do("click Lamp");
        Assert.DoesNotContain("sound:", Log.ToString());

        // The second line replaces the Inspector with the Witness, and only the third Next
        // followed by 0.6 s brings the three listed items, Wand among them.
        Do("click Next", "wait 0.1");
        Assert.Equal("Find what I list and we will know what is missing.", Find<Text>("Line").text);
        Assert.Null(Find("Inspector"));
        Assert.NotNull(Find("Witness"));
        Do("click Next", "wait 0.6");
        Assert.Contains("Wand", Listed());
        Assert.Equal(3, Listed().Length);
        // The timer starts at 2:00 and counts down, so 2 s of waiting shows 1:58.
        Assert.Equal("2:00", Find<Text>("Time").text);
        Do("wait 2");
        Assert.Equal("1:58", Find<Text>("Time").text);
    }

    [Fact]
    public void AListedItemIsFoundAndItsSlotRefilledAnUnlistedOneOnlyFails()
    {
        StartLevel("MagicShop");
        SkipDialogue();
        var listed = Listed();
        // Takes the first of these seven names that is not listed; with three listed names drawn
        // from the seven, at least four qualify.
        var unlisted = new[] { "Lamp", "Wand", "Book", "Hat", "Key", "Mirror", "Candle" }.First(n => !listed.Contains(n));
        // A wrong click logs the failure sound but leaves the item in the scene and the list
        // unchanged.
        Do("click " + unlisted);
        Assert.Contains("sound: failure", Log.ToString());
        Assert.NotNull(Find(unlisted));
        Assert.Equal(listed, Listed());

        // Uses whichever slot FindObjectsOfType yields first, then clicks that slot's item by
        // name.
        var slot = Object.FindObjectsOfType<InventorySlot>()[0];
        var item = slot.Item.Name;
        Do("click " + item);
        Assert.Contains("sound: success", Log.ToString());
        Assert.Null(Find(item));
        // Right after a find the slot turns green with one particle effect; 1.1 s later it holds a
        // different item, is white again and the effect is gone.
        Assert.Equal(Color.green, slot.GetComponent<Image>().color);
        Assert.Single(slot.GetComponentsInChildren<ParticleSystem>());
        Do("wait 1.1");
        Assert.NotEqual(item, slot.Item.Name);
        Assert.Equal(Color.white, slot.GetComponent<Image>().color);
        Assert.Empty(slot.GetComponentsInChildren<ParticleSystem>());
    }

    [Fact]
    public void AnInventoryThatAwakesBeforeTheOldOneIsGoneStaysTheInstance()
    {
        StartLevel("MagicShop");
        SkipDialogue();
        var older = Find<Inventory>("Inventory");
        // Instantiate clones the Inventory's whole GameObject, so a second inventory exists beside
        // the first; after 0.1 s the older one reads as null under the fake-null rule and the
        // clone is BaseInventory.Instance.
        var newer = Object.Instantiate(older);
        Do("wait 0.1");
        Assert.True(older == null);
        Assert.Same(newer, BaseInventory.Instance);
    }

    [Fact]
    public void HintCardsFlyOutDockOnAFindAndPointAtAListedItem()
    {
        StartLevel("MagicShop");
        SkipDialogue();
        // After 21.6 s without a find, a hint card has flown to within 0.05 units of the Hint
        // Location.
        Do("wait 21.6");
        var card = Object.FindObjectOfType<HintController>();
        var location = Find("Hint Location").transform.position;
        Assert.True((card.transform.position - location).magnitude < 0.05f);
        Assert.True(card.Enabled);

        // Each find followed by 1.6 s docks the card under the Dock object in its docked animator
        // state.
        Do("click " + Listed()[0], "wait 1.6");
        Assert.Equal("Dock", card.transform.parent.name);
        Assert.Equal("Hint Card Docked", card.GetComponent<Animator>().CurrentState);

        Do("click " + Listed()[1], "wait 1.6");
        Assert.Equal("Stuck? Touch a hint card and it will point the way.", Find<Text>("Line").text);
        // Passes true to include inactive objects, because the inventory is inactive while the
        // hint tutorial line shows and would otherwise not be found; it is enabled again once the
        // dialogue is skipped.
        Assert.False(Find("Level").GetComponentInChildren<BaseInventory>(true).Active);
        SkipDialogue();
        Assert.True(Find("Level").GetComponentInChildren<BaseInventory>().Enabled);

        // The card is clicked by its clone name; it plays its use state, and one second later it
        // is destroyed.
        Do("click Hint Card(Clone)", "wait 1.6");
        Assert.Equal("Hint Card Use", card.GetComponent<Animator>().CurrentState);
        Do("wait 1");
        Assert.True(card == null);
    }

    [Fact]
    public void CompletingSavesTheUnlockThenContinuePlaysTheEpilogAndLoadsTheNextLevel()
    {
        StartLevel("Bazaar");
        SkipDialogue();
        // After FindAll, Mission2 is stored as both unlocked and current, and the complete menu
        // opens with the level's showcase clone but without the found-item header.
        FindAll();
        Assert.Equal(1, PlayerPrefs.GetInt("Mission2"));
        Assert.Equal("Mission2", PlayerPrefs.GetString("CurrentMission"));
        Assert.NotNull(Find("Complete Menu"));
        Assert.NotNull(Find("Bazaar(Clone)"));
        Assert.Null(Find("Found Item Header"));

        // Continue plus 1.1 s plays the epilogue line, and skipping it and waiting 0.5 s loads
        // Penthouse.
        Do("click Continue", "wait 1.1");
        Assert.Equal("The seller remembers a visitor from the tower.", Find<Text>("Line").text);
        SkipDialogue();
        Do("wait 0.5");
        Assert.Equal("Penthouse", Scene);
    }

    [Fact]
    public void ExitFromTheCompleteMenuPlaysTheEpilogAndGoesToTheMainMenu()
    {
        StartLevel("Bazaar");
        SkipDialogue();
        FindAll();
        // Exit also plays the epilogue, but reaching the main menu afterwards takes 6.5 s.
        Do("click Exit", "wait 1.1");
        Assert.NotNull(Find("Line"));
        SkipDialogue();
        Do("wait 6.5");
        Assert.Equal("Main Menu New", Scene);
    }

    [Fact]
    public void TheLastLevelShowsTheFinishMenuWhoseExitGoesToTheMainMenu()
    {
        StartLevel("Penthouse");
        SkipDialogue();
        FindAll();
        Assert.NotNull(Find("Safe(Clone)"));
        // On Penthouse, Continue leads to the finish menu at full alpha with the overlay camera
        // active, not to another level.
        Do("click Continue", "wait 7.5");
        Assert.Equal(1f, Find<CanvasGroup>("Finish Menu").alpha);
        Assert.True(Find("Overlay Camera").activeSelf);
        Do("click Exit", "wait 1");
        Assert.Equal("Main Menu New", Scene);
    }

    [Fact]
    public void WhenTimeIsUpTheFailMenuOpensReplayReloadsAndExitLeaves()
    {
        var first = StartLevel("Penthouse");
        SkipDialogue();
        var item = Listed()[0];
        // Waiting 61 s runs the Penthouse timer out; once the fail menu is open, clicking a listed
        // item produces no sound.
        Do("wait 61");
        Assert.NotNull(Find("Fail Menu"));
        Do("click " + item);
        Assert.DoesNotContain("sound:", Log.ToString());

        // Replay reloads Penthouse, so the first Main reads as destroyed and a new one exists.
        Do("click Replay", "wait 7");
        var second = Object.FindObjectOfType<Main>();
        Assert.Equal("Penthouse", Scene);
        Assert.True(first == null && second != null);

        Do("wait 1");
        SkipDialogue();
        Do("wait 61", "click Exit", "wait 7");
        Assert.Equal("Main Menu New", Scene);
    }

    [Fact]
    public void PauseStopsTheTimerHidesTheInventoryAndBlocksClicksUntilPressedAgain()
    {
        StartLevel("MagicShop");
        SkipDialogue();
        var item = Listed()[0];
        // While paused, 2 s leave the timer at 2:00, the Slots object is gone and item clicks are
        // ignored.
        Do("click Pause", "wait 2");
        Assert.Equal("2:00", Find<Text>("Time").text);
        Assert.Null(Find("Slots"));
        Do("click " + item);
        Assert.NotNull(Find(item));

        // After unpausing, 1.1 s brings the timer to 1:59 and the same click now finds the item.
        Do("click Pause", "wait 1.1");
        Assert.Equal("1:59", Find<Text>("Time").text);
        Do("click " + item);
        Assert.Null(Find(item));

        Do("click Quit", "wait 5");
        Assert.Equal("Main Menu New", Scene);
    }

    [Fact]
    public void AReplayedLevelGetsOnlyItsOwnHintDialogue()
    {
        StartLevel("MagicShop");
        SkipDialogue();
        // Two finds trigger the hint dialogue in the first run; after MagicShop is loaded again
        // directly, two more finds must show it again and re-enable the inventory once it is
        // skipped.
        Do("click " + Listed()[0], "click " + Listed()[1], "wait 1.6");
        UnityEngine.SceneManagement.SceneManager.LoadScene("MagicShop");
        Do("wait 1.1");
        SkipDialogue();
        Do("click " + Listed()[0], "click " + Listed()[1], "wait 1.6");
        Assert.Equal("Stuck? Touch a hint card and it will point the way.", Find<Text>("Line").text);
        SkipDialogue();
        Assert.True(Find("Level").GetComponentInChildren<BaseInventory>().Enabled);
    }
}
