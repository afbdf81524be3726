/*
 * Abstract inventory component that keeps a single live instance in a static field. Each Awake
 * destroys the previous instance's GameObject before registering itself, and OnDestroy releases
 * the field only for the instance that holds it. Subclasses supply click handling, item hiding and
 * setup.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public abstract class BaseInventory : MonoBehaviour, IInventory {
    /// <summary>
    /// Set in Awake and cleared in OnDestroy; Inventory also sets it to null when every item has
    /// been found.
    /// </summary>
    public static IInventory Instance = null;

    protected virtual void Awake() {
        if (Instance != null) {
            GameObject.Destroy(Instance.GO);
        }
        Instance = this;
    }

    /// <summary>
    /// Clears Instance only while it is this one, so an old instance destroyed from a newer one's
    /// Awake leaves the newer one in place.
    /// </summary>
    protected virtual void OnDestroy() {
        if (Instance == (IInventory)this)
            Instance = null;
    }

    public GameBase.Level Level { protected get; set; }

    public Action OnFinished { get; set; }
    public Action<Inventory.IItem> OnItemClicked { get; set; }

    public GameObject GO { 
        get { 
            return gameObject; 
        } 
    }

    /// <summary>
    /// Starts false, so Inventory.HandleClick rejects every click until something sets Enabled to
    /// true.
    /// </summary>
    bool _Enabled = false;
    public virtual bool Enabled {
        get {
            return _Enabled;
        }
        set {
            _Enabled = value;
        }
    }

    public bool Active {
        get {
            return gameObject.activeSelf;
        }
        set {
            gameObject.SetActive(value);
        }
    }
    
    public abstract void HandleClick (Inventory.IItem go, Action<bool> done);
    public abstract void HideItems (bool flag);
    public abstract void Initialize(int itemsToFind, string[] required, List<GazableSprite> items);

    public virtual void ActivateHint() {}
}
