// Stand-in for the store plugin (IAPPurchase): no store is reached; a purchase answers unpaid.
using System;
using UnityEngine;

public static class IAPPurchase
{
    public static bool initialized_;

    public static void initialize_iap_purchase()
    {
        initialized_ = true;
        Debug.Log("IAP: store stand-in ready (purchases answer unpaid)");
    }

    /// <summary>The store answers that the product was not paid for.</summary>
    public static void try_buy_product(int _category, int _product_id, string _store_product_id, Action<bool, JSONObject> _callback)
    {
        Debug.Log("IAP: " + _store_product_id + " not paid");
        JSONObject resp = new JSONObject();
        resp.AddField("result", "fail");
        JSONObject data = new JSONObject();
        data.AddField("code", "0");
        resp.AddField("data", data);
        Engine.Post(() => _callback(true, resp));
    }
}
