/*
 * An inventory exposes its GameObject and answers clicks through a callback.
 */
using UnityEngine;
using System;

public interface IInventory
{
    GameObject GO { get; }
    void HandleClick(Inventory.IItem item, Action<bool> done);
}
