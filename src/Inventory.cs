/*
 * Fills a row of slots with items to find and hands out hint cards on a timer. Initialize builds
 * the slots, shuffles the item list with required names placed first, queues the active items and
 * fills the slots. HandleClick matches a clicked item against the slots, marks the match and
 * refills that slot from the queue a second later. Update counts hintTimer down while no hint is
 * out, then pops a card, launches it and wires its click so the card flies toward a random slotted
 * item. Finding an item docks any outstanding hint and restarts the timer.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;

public class Inventory : BaseInventory {
    public int InventorySlots = 8;
    public InventorySlot SlotTemplate;
    public Transform Container;

    public AudioClip Success;
    public AudioClip Failure;

    public Transform HintRoot;
    public HintController HintTemplate;
    public Transform HintLocation;
    public float HintTimer;

    /// <summary>
    /// Holds one card per child of HintRoot, created in Awake. A card is popped when a hint is
    /// shown and pushed back when it is docked.
    /// </summary>
    private Stack<HintController> hints = new Stack<HintController>();

    private ISlot[] Slots;
    /// <summary>
    /// Items not yet placed in a slot, in shuffled order.
    /// </summary>
    private Queue<GazableSprite> allItems;
    
    /// <summary>
    /// Counts down in Update while positive. At zero no hint is scheduled until HandleClick or
    /// ActivateHint sets it again.
    /// </summary>
    private float hintTimer;
     
    private int numSelected;
    /// <summary>
    /// The level ends when numSelected reaches this count of active queued items.
    /// </summary>
    private int totalItems;

    private HintController currentHint;

    public interface IItem {
        string Name { get; }
        Vector3 Center { get; }
        Texture Image { get; }
        Vector2 Size { get; }

        string Type { get; }
    }

    public interface ISlot {
        IItem Item { get; }

        void Insert(IItem item);
        void Select();
        void Clear();
    }

    /// <summary>
    /// Passing the flag to the shown hint keeps its glow in step with the inventory.
    /// </summary>
    public override bool Enabled {
        get {
            return base.Enabled;
        }
        set {
            base.Enabled = value;
            if (currentHint != null) {
                currentHint.Enabled = value;
            }
        }
    }

    public class HintAvailableMessage : Broadcaster.Message {}

    public override void HideItems (bool hidden)
    {
        Container.gameObject.SetActive (!hidden);
		Enabled = !hidden;
    }

    protected override void Awake() {
        base.Awake();

        // Children are iterated from last to first, so the card for child 0 is pushed last and
        // popped first.
        for (int i = HintRoot.childCount - 1; i >= 0; i--) {
            var t = HintRoot.GetChild(i);
            var hint = Instantiate(HintTemplate);
            hint.transform.SetParent(t, false);

            hints.Push(hint);
        }
        hintTimer = HintTimer;
    }

    public override void ActivateHint () {
        base.ActivateHint ();
        // The smallest positive float passes the hintTimer > 0 check, and the next Update with no
        // hint out drops it below zero and shows a hint at once.
        hintTimer = Mathf.Epsilon;
    }

    void Update() {
        if (Active && currentHint == null && hintTimer > 0) {
            hintTimer -= Time.deltaTime;
            // Pinned to 0 once it crosses, so no further hint appears until the timer is reset.
            if (hintTimer < 0f) {
                hintTimer = 0f;

                // Stack.Pop throws InvalidOperationException on an empty stack, which is how
                // hinting stops once every card is used.
                try {
                    currentHint = hints.Pop();

                    currentHint.OnClicked = (hint) => {
                        currentHint.Enabled = false;
                        // choose a random valid slotted item
                        // make this animate towards the item

                        int cnt = 0;
                        // The random choice takes two passes: count the filled slots, then walk to
                        // the r-th filled one. Example: with items in slots 1, 4 and 6, cnt is 3,
                        // and r = 2 skips slots 1 and 4 and picks slot 6.
                        for (int i = 0; i < Slots.Length; i++) {
                            if (Slots[i].Item != null) {
                                cnt++;
                            }
                        }

                        int r = UnityEngine.Random.Range(0, cnt);
                        for (int i = 0; i < Slots.Length; i++) {
                            if (Slots[i].Item != null) {
                                if (r-- == 0) {
                                    // The target keeps the card's current distance from the camera
                                    // but lies on the ray from the camera through the item's
                                    // centre, so the card appears over the item.
                                    var dist = (Camera.main.transform.position - currentHint.transform.position).magnitude;
                                    var o = Slots[i].Item.Center;
                                    var dir = (o - Camera.main.transform.position).normalized;
                                    currentHint.FlyTowards(Camera.main.transform.position + dir * dist, (h) => {
                                        h.Use();
                                    });

                                    // Cleared here so a later find restarts the timer directly
                                    // instead of docking this card.
                                    currentHint = null;
                                    break;
                                }
                            }
                        }

                    };

                    currentHint.Launch(transform, Camera.main.transform.position, HintLocation, (o) => {
                        BroadcastManager.Instance.Broadcast(new HintAvailableMessage());
                    });
                } catch (InvalidOperationException) {
                    //NO MORE HINTS
                }
            }
        }
    }

    /// <summary>
    /// Each non-empty required name is matched by ToString and swapped into the position equal to
    /// its index in required. The rest of the list is then shuffled from startIndex, and finally
    /// the first max entries are shuffled among themselves, so required items end up at random
    /// spots inside the chosen range. Example: required {"", "A"} leaves index 0 alone, swaps A
    /// into index 1, and shuffles from index 2.
    /// </summary>
    void Shuffle<T>(List<T> array, int max, string[] required) where T : new() {
        int startIndex = 0;
        if (required != null) {
            for (startIndex = 0; startIndex < required.Length && startIndex < array.Count; startIndex++) {
                if (!string.IsNullOrEmpty(required[startIndex])) {
                    var found = false;
                    for (int other = 0; other < array.Count; other++) {
                        var item = array[other];
                        if (item.ToString() == required[startIndex]) {
                            Debug.Log("found required item: " + required[startIndex]);
                            var t = array[startIndex];
                            array[startIndex] = array[other];
                            array[other] = t;
                            found = true;
                            break;
                        }
                    }
                    if (!found) {
                        Debug.Log("couldn't find required item: " + required[startIndex]);
                    }
                }
            }
        }

        for (int i = array.Count, j = startIndex; j < i; j++) {
            int r = UnityEngine.Random.Range(j, i);
            T t = array[j];
            array[j] = array[r];
            array[r] = t;
        }

        for (int i = 0; i < max; i++) {
            int r = UnityEngine.Random.Range(i, max);
            T t = array[i];
            array[i] = array[r];
            array[r] = t;
        }
    }

    public override void Initialize(int itemsToFind, string[] required, List<GazableSprite> items) {

        Slots = new ISlot[InventorySlots];
        for (int i = 0; i < InventorySlots; i++) {
            var slot = Instantiate(SlotTemplate);
            slot.transform.SetParent(Container, false);
            Slots[i] = slot.GetComponent<ISlot>();
            Slots[i].Insert(null);
        }

        totalItems = 0;
        // Clamping keeps Shuffle and the queueing loop inside the list.
        if (items.Count < itemsToFind) {
            itemsToFind = items.Count;
        }

        Shuffle(items, itemsToFind, required);

        allItems = new Queue<GazableSprite>();
        for (int i = 0; i < itemsToFind; i++) {
            // Inactive objects are skipped, so totalItems can be smaller than itemsToFind.
            if (items[i].gameObject.activeSelf) {
                allItems.Enqueue(items[i]);
            }
        }

        numSelected = 0;
        totalItems = allItems.Count;
        // Slots beyond the number of queued items keep the empty state set by Insert(null).
        for (int i = 0; i < InventorySlots && i < itemsToFind && allItems.Count > 0; i++) {
            Slots[i].Insert(allItems.Dequeue());
        }
    }

    public override void HandleClick(IItem it, Action<bool> done) {
        if (Enabled) {
            for (int i = 0; i < Slots.Length; i++) {
                if (Slots[i].Item == it) {
                    // When a hint is out, the card is sent home and the timer restarts only once
                    // it has docked.
                    if (currentHint != null) {
                        currentHint.Dock(transform, (h) => {
                            hints.Push(currentHint);
                            currentHint = null;

                            hintTimer = HintTimer;
                        });
                    } else {
                        hintTimer = HintTimer;
                    }

                    AudioSource.PlayClipAtPoint(Success, Camera.main.transform.position);
                    Slots[i].Select();
                    numSelected++;
                    if (numSelected == totalItems) {
                        // we are done
                        if (OnFinished != null) {
                            OnFinished();
                            gameObject.SetActive(false);
                            Instance = null;
                        }
                    } else {
                        int slotId = i;
                        // The one-second delay lets the green highlight and particles show before
                        // the slot is refilled, or cleared when the queue is empty. The activeSelf
                        // check skips this once the inventory is switched off.
                        Utils.Wait.For(1f, () => {
                            // don't reinsert if were no longer on this level
                            if (gameObject.activeSelf) {
                                ISlot slot = Slots[slotId];
                                if (slot != null) {
                                    if (allItems.Count > 0) {
                                        slot.Insert(allItems.Dequeue());
                                    } else {
                                        slot.Clear();
                                    }
                                }
                            }
                        });
                    }
                    if (OnItemClicked != null) {
                        OnItemClicked(it);
                    }
                    done(true);
                    return;
                }
            }
            AudioSource.PlayClipAtPoint(Failure, Camera.main.transform.position);
        }
        // Reached both for a click while disabled and for a miss.
        done (false);
    }
}
