// Stand-in for the app store's billing service: no store can be reached here, so every purchase answers unpaid;
// only a test's own call to SetPaidForTests(true) makes it answer paid.
using System;
using UnityEngine;

namespace AppStore
{
    public static class Billing
    {
        static bool s_Paid;

        static Billing() { StandIn.s_ResetHooks.Add(() => s_Paid = false); }

        // Answers on a later frame, as a store does.
        public static void Purchase(string productId, Action<bool> onResult)
        {
            SdkDispatcher.Post(() =>
            {
                Debug.Log("[Store stand-in] purchase " + productId + (s_Paid ? " paid" : " unpaid"));
                onResult?.Invoke(s_Paid);
            });
        }

        public static void SetPaidForTests(bool paid) { s_Paid = paid; }
    }
}
