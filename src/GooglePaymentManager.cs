/*
 * Registers five product IDs with AndroidInAppPurchaseManager, connects billing and turns every
 * successful purchase of them into a consume request. The reward is granted only when the consume
 * succeeds: lols, the ad-removal flag, or the VIP flag plus 5000 lols. After billing setup it
 * retrieves product details and consumes any product still owned, so unclaimed rewards arrive on
 * the next launch. Each purchase or consume callback arms a five-second timer. Update reconnects
 * once about a second later and, when the timer ends, consumes every owned product again.
 */
using UnityEngine;

public class GooglePaymentManager : MonoBehaviour {

	public static string LOLS_50 =  "lolpack1";
	public static string LOLS_120 = "lolpack2";
	public static string LOLS_500 = "lolpack3";
	public static string VIP_VERSION = "lolpack4vipsave";
	public static string DEL_ADS = "delads";
	
	private static bool _isInited = false;
    private static float retry_consume;

    private static bool refresh_store;

	public static GooglePaymentManager instance;
	
	public static void AddLols(int amount)
	{
		if(null != ShopManager.Instance)
			ShopManager.Instance.ModLols(amount);
	}
	/// <summary>
	/// Only the first instance survives scene loads; later copies destroy their GameObject.
	/// </summary>
	void Awake()
	{
		if(instance!=null)
		{
			GameObject.DestroyObject(this.gameObject);
			return;
		}
		
		GameObject.DontDestroyOnLoad(this.gameObject);
		instance = this;
		
		// _isInited is static, so setup runs once per process.
		if(!_isInited)
			init ();
	}
	
	public static void init() {
		
		_isInited = true;


        AndroidInAppPurchaseManager.Client.AddProduct(VIP_VERSION);
        AndroidInAppPurchaseManager.Client.AddProduct(LOLS_50);
        AndroidInAppPurchaseManager.Client.AddProduct(LOLS_120);
        AndroidInAppPurchaseManager.Client.AddProduct(LOLS_500);
        AndroidInAppPurchaseManager.Client.AddProduct(DEL_ADS);

        // Static handlers are added here once; OnBillingConnected removes itself and is re-added
        // by Update before reconnecting.
        AndroidInAppPurchaseManager.ActionProductPurchased += OnProductPurchased;
        AndroidInAppPurchaseManager.ActionProductConsumed += OnProductConsumed;
        AndroidInAppPurchaseManager.ActionBillingSetupFinished += OnBillingConnected;

        AndroidInAppPurchaseManager.Client.Connect(AndroidNativeSettings.Instance.base64EncodedPublicKey);
    }
	
	public static void purchase(string SKU)
	{
        AndroidInAppPurchaseManager.Client.Purchase(SKU);
	}
	
	public static void consume(string SKU)
	{
        AndroidInAppPurchaseManager.Client.Consume(SKU);
    }
	
	public static bool isInited {
		get {
			return _isInited;
		}
	}

	/// <summary>
	/// Nothing happens on purchase; rewards are given only after consumption.
	/// </summary>
	private static void OnProcessingPurchasedProduct(GooglePurchaseTemplate purchase)
    {
		
    }
	
	private static void OnProcessingConsumeProduct(GooglePurchaseTemplate purchase)
    {
        Debug.Log("OnProcessingConsumeProduct: " + purchase.SKU);

        if (purchase.SKU == LOLS_50)
            AddLols(50);
        else if (purchase.SKU == LOLS_120)
            AddLols(120);
        else if (purchase.SKU == LOLS_500)
            AddLols(500);
        else if (purchase.SKU == DEL_ADS)
        {
            // The flag is stored in PlayerPrefs under the SKU string itself, and an open PopupShop
            // is told to refresh its buttons.
            PlayerPrefs.SetInt(DEL_ADS, 1);
			ShowAdmob.showad = false;
			ShowAdmob.hide = true;
            var popup = GameObject.FindObjectOfType<PopupShop>();
            if (null != popup)
                popup.SendMessage("CheckButtons");
        }
        else if (purchase.SKU == VIP_VERSION)
        {
            PlayerPrefs.SetInt(VIP_VERSION, 1);
            AddLols(5000);
            var popup = GameObject.FindObjectOfType<PopupShop>();
            if (null != popup)
                popup.SendMessage("CheckButtons");
        }
    }
    
	
	private static void OnProductPurchased(BillingResult result)
    {
        // Set on every callback, success or not, so Update reconnects and re-checks owned
        // products.
        retry_consume = 5;
        refresh_store = true;

        if (result.IsSuccess)
        {
            // VIP and ad removal are consumed too, so none stays owned; their lasting effect rests
            // on the PlayerPrefs flags.
            if (result.Purchase.SKU == LOLS_50 || result.Purchase.SKU == DEL_ADS
                || result.Purchase.SKU == LOLS_500 || result.Purchase.SKU == LOLS_120
                 || result.Purchase.SKU == VIP_VERSION)
            {
                consume(result.Purchase.SKU);
            }
            OnProcessingPurchasedProduct(result.Purchase);
        }
        else
        {
            //purchase failed
        }

    }
	
	
	
	private static void OnProductConsumed(BillingResult result)
    {
        retry_consume = 5;
        refresh_store = true;
        if (result.IsSuccess)
            OnProcessingConsumeProduct(result.Purchase);
        else
        {
            //purchase failed
        }

    }
	
    private static void OnBillingConnected(BillingResult result)
    {
        // Unsubscribing keeps repeated Connect calls from stacking this handler.
        AndroidInAppPurchaseManager.ActionBillingSetupFinished -= OnBillingConnected;

        if (result.IsSuccess)
        {
            //Store connection is Successful. Next we loading product and customer purchasess
            AndroidInAppPurchaseManager.Client.RetrieveProducDetails();
            AndroidInAppPurchaseManager.ActionRetrieveProducsFinished += OnRetriveProductsFinised;
        }
    }


    /// <summary>
    /// Replaces a currency code with its symbol, e.g. "0.99 EUR" becomes "€0.99 " and then "€0.99"
    /// after Trim. Any exception, such as details not yet loaded, returns defprice.
    /// </summary>
    public string GetItemPrice(string SKU, string defprice)
    {
        try
        {
            var price = AndroidInAppPurchaseManager.Client.Inventory.GetProductDetails(SKU).LocalizedPrice;

            if (price.Contains("EUR"))
                price = "€" + price.Replace("EUR", string.Empty);
            if (price.Contains("USD"))
                price = "$" + price.Replace("USD", string.Empty);
            if (price.Contains("GBP"))
                price = "£" + price.Replace("GBP", string.Empty);

            price = price.Trim();
            return price;
        }
        catch (System.Exception)
        {
            return defprice;
        }
    }


	private static void OnRetriveProductsFinised(BillingResult result)
    {

        AndroidInAppPurchaseManager.ActionRetrieveProducsFinished -= OnRetriveProductsFinised;

        if (result.IsSuccess)
        {
            _isInited = true;

            // Consuming owned products here delivers rewards whose earlier consume never
            // completed.
            if (AndroidInAppPurchaseManager.Client.Inventory.IsProductPurchased(VIP_VERSION))
            {
                consume(VIP_VERSION);
            }

            if (AndroidInAppPurchaseManager.Client.Inventory.IsProductPurchased(LOLS_50))
            {
                consume(LOLS_50);
            }

            if (AndroidInAppPurchaseManager.Client.Inventory.IsProductPurchased(LOLS_120))
            {
                consume(LOLS_120);
            }

            if (AndroidInAppPurchaseManager.Client.Inventory.IsProductPurchased(LOLS_500))
            {
                consume(LOLS_500);
            }

            if (AndroidInAppPurchaseManager.Client.Inventory.IsProductPurchased(DEL_ADS))
            {
                consume(DEL_ADS);
            }
        }
        else
        {
            //Loading Store Failed
        }

    }

    void Update()
    {
        if (!isInited)
            return;

        if (retry_consume > 0)
        {
            // Unscaled time keeps the timer running while timeScale is zero.
            retry_consume -= Time.unscaledDeltaTime;

            // Below 4 means roughly one second after the callback; refresh_store limits this to
            // one reconnect per arming.
            if(retry_consume < 4 && refresh_store)
            {
                AndroidInAppPurchaseManager.ActionBillingSetupFinished += OnBillingConnected;
                AndroidInAppPurchaseManager.Client.Connect(AndroidNativeSettings.Instance.base64EncodedPublicKey);
                refresh_store = false;
            }

            // When the timer expires, any product still owned is consumed again.
            if (retry_consume <= 0)
            {
                if (AndroidInAppPurchaseManager.Client.Inventory.IsProductPurchased(LOLS_50))
                {
                    consume(LOLS_50);
                }

                if (AndroidInAppPurchaseManager.Client.Inventory.IsProductPurchased(LOLS_120))
                {
                    consume(LOLS_120);
                }

                if (AndroidInAppPurchaseManager.Client.Inventory.IsProductPurchased(LOLS_500))
                {
                    consume(LOLS_500);
                }

                if (AndroidInAppPurchaseManager.Client.Inventory.IsProductPurchased(DEL_ADS))
                {
                    consume(DEL_ADS);
                }

                if (AndroidInAppPurchaseManager.Client.Inventory.IsProductPurchased(VIP_VERSION))
                {
                    consume(VIP_VERSION);
                }

            }
        }
    }
}
