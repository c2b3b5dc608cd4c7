// Stand-in for Android Native's Google Play billing: answers a frame later; a purchase is unpaid unless a test pays.
using System;
using System.Collections.Generic;
using UnityEngine;

public class AndroidNativeSettings
{
    public static AndroidNativeSettings Instance { get; } = new AndroidNativeSettings();
    public string base64EncodedPublicKey = "";
}

public class BillingResult
{
    public bool IsSuccess;
    public GooglePurchaseTemplate Purchase;
    public int Response;
    public string Message;
}

public class GooglePurchaseTemplate { public string SKU; }

public class GoogleProductTemplate
{
    public string SKU;
    /// <summary>Null when the store has no details for the product.</summary>
    public string LocalizedPrice;
}

public static class AndroidInAppPurchaseManager
{
    public static event Action<BillingResult> ActionProductPurchased, ActionProductConsumed, ActionBillingSetupFinished, ActionRetrieveProducsFinished;

    public static BillingClient Client { get; } = new BillingClient();
    static readonly HashSet<string> owned = new HashSet<string>();
    static readonly Dictionary<string, string> prices = new Dictionary<string, string>();

    // Google's response codes: 0 OK, 1 user cancelled, 8 item not owned.
    static BillingResult Result(bool ok, string sku, int failCode, string message)
        => new BillingResult { IsSuccess = ok, Response = ok ? 0 : failCode, Message = message, Purchase = sku == null ? null : new GooglePurchaseTemplate { SKU = sku } };

    /// <summary>Runs the answer on the next frame's Tick.</summary>
    static void Later(Action answer)
    {
        Action once = null;
        once = () => { Engine.Tick -= once; answer(); };
        Engine.Tick += once;
    }

    public class BillingClient
    {
        bool payNext;
        public readonly List<string> Added = new List<string>(), Consumed = new List<string>();
        public int Connects { get; private set; }
        public BillingInventory Inventory { get; } = new BillingInventory();
        internal BillingClient() { }

        public void AddProduct(string sku) { Debug.Log("Billing: AddProduct " + sku); Added.Add(sku); }

        public void Connect(string base64Key)
        {
            Debug.Log("Billing: Connect");
            Connects++;
            Later(() => ActionBillingSetupFinished?.Invoke(Result(true, null, 0, "Setup successful")));
        }

        public void RetrieveProducDetails()
        {
            Debug.Log("Billing: RetrieveProducDetails");
            Later(() => ActionRetrieveProducsFinished?.Invoke(Result(true, null, 0, "Inventory refresh done")));
        }

        public void Purchase(string sku)
        {
            bool paid = payNext;
            payNext = false;
            Debug.Log("Billing: Purchase " + sku + (paid ? " (paid)" : " (unpaid)"));
            Later(() =>
            {
                if (paid) owned.Add(sku);
                ActionProductPurchased?.Invoke(Result(paid, sku, 1, paid ? "OK" : "User canceled"));
            });
        }

        public void Consume(string sku)
        {
            Debug.Log("Billing: Consume " + sku);
            Later(() =>
            {
                bool ok = owned.Remove(sku);
                if (ok) Consumed.Add(sku);
                Debug.Log("Billing: consumed " + sku + ": " + ok);
                ActionProductConsumed?.Invoke(Result(ok, sku, 8, ok ? "OK" : "Item not owned"));
            });
        }

        // Test hooks (methods, so no setting or script can make the store pay).
        /// <summary>The next Purchase is paid.</summary>
        public void PayNextPurchase() => payNext = true;
        /// <summary>The store lists this product at this price.</summary>
        public void SetProductDetails(string sku, string localizedPrice) => prices[sku] = localizedPrice;
        /// <summary>The account already owns this product.</summary>
        public void Own(string sku) => owned.Add(sku);
        /// <summary>Back to a new client (AppTest's reset calls it on the static Client).</summary>
        public void Clear() { Added.Clear(); Consumed.Clear(); Connects = 0; payNext = false; }
    }

    public class BillingInventory
    {
        internal BillingInventory() { }
        public GoogleProductTemplate GetProductDetails(string sku)
            => new GoogleProductTemplate { SKU = sku, LocalizedPrice = prices.TryGetValue(sku, out var p) ? p : null };
        public bool IsProductPurchased(string sku) => owned.Contains(sku);
    }
}
