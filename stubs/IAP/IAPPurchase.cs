// Stand-in for the store plugin (IAPPurchase): no store is reached; a purchase answers unpaid.
using UnityEngine;

public static class IAPPurchase
{
    public static bool initialized_;

    public static void initialize_iap_purchase()
    {
        initialized_ = true;
        Debug.Log("IAP: store stand-in ready (purchases answer unpaid)");
    }
}
