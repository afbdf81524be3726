using UnityEngine;
using System;

/// <summary>
/// Shown while the store is asked for the unlock; done gets whether it was paid.
/// </summary>
public class BuyMenu : MonoBehaviour
{
    public string Product = "unlock_cases";

    public void PurchaseUnlock(Action<bool> done)
    {
        gameObject.SetActive(true);
        Billing.Store.Purchase(Product, paid =>
        {
            gameObject.SetActive(false);
            done(paid);
        });
    }
}
