// Stand-in for the app store's billing service. No purchase can be made here: every purchase is
// answered unpaid. Only a test's own call to SetPaid may change that.
using System;
using UnityEngine;

namespace Billing
{
    public static class Store
    {
        static bool paid;

        public static void SetPaid(bool value) { paid = value; }

        public static void Purchase(string product, Action<bool> done)
        {
            Debug.Log("store: " + product + (paid ? " paid" : " not paid"));
            done(paid);
        }
    }
}
