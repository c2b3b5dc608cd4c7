/*
 * Keeps a single ad object across scenes that creates a banner and interstitial through
 * GoogleMobileAd, unless the remove-ads flag is stored in PlayerPrefs. Other code steers it
 * through static flags: hide says whether the banner should show and refreshad asks for a reload.
 * Update turns hide into showad each frame and calls ShowASAP or HideASAP only when the wanted
 * state changes, while the banner's load callbacks apply the current showad. ShowInterstitialAd
 * shows or starts an interstitial for players without the VIP flag.
 */
using UnityEngine;

public class ShowAdmob : MonoBehaviour {
    private bool _prevShowad;
    const string ANDROID_BANNER_ID = "YOUR_ANDROID_BANNER_UNIT_ID";
    const string ANDROID_INTERSTITIAL_ID = "YOUR_ANDROID_INTERSTITIAL_UNIT_ID";
    const string IOS_BANNER_ID = "YOUR_IOS_BANNER_UNIT_ID";
    const string IOS_INTERSTITIAL_ID = "YOUR_IOS_INTERSTITIAL_UNIT_ID";
    public static bool showad;
    public static bool hide;
    public static bool refreshad;
    public static ShowAdmob Instance;

    void Awake()
    {
        // A second copy arriving with a new scene destroys itself so the first keeps the banner
        // and its handlers.
        if (Instance != null)
        {
            Destroy(gameObject);
            Debug.Log("ShowAd: destroy duplicated");
        }
        else
        {
            DontDestroyOnLoad(gameObject);
            Instance = this;
            GoogleMobileAd.Init();
        }
            
    }

    public void HideASAP()
    {
        hide = true;

        if (null != _banner)
            _banner.Hide();

        
    }

    public void ShowASAP()
    {
        // With ads removed, a show request becomes a hide, so the banner never reappears.
        if (PlayerPrefs.GetInt(GooglePaymentManager.DEL_ADS) > 0)
        {
            HideASAP();
            return;
        }
        hide = false;

        if (null != _banner)
            _banner.Show();
      
    }

    //Admob
    private GoogleMobileAdBanner _banner;
    private bool isBannerVisible;
    private static int admobCount;
    void Start()
    {
        // A copy that Awake destroys still starts in its first frame; only the kept one sets up ads.
        if (Instance != this)
            return;
        // With ads removed no banner or interstitial is created and _banner stays null.
        if (PlayerPrefs.GetInt(GooglePaymentManager.DEL_ADS) > 0)
        {
            hide = true;
            return;
        }
        GoogleMobileAd.SetBannersUnitID(ANDROID_BANNER_ID, IOS_BANNER_ID, string.Empty);
        GoogleMobileAd.SetInterstisialsUnitID(ANDROID_INTERSTITIAL_ID, IOS_INTERSTITIAL_ID, string.Empty);

        _banner = GoogleMobileAd.CreateAdBanner(TextAnchor.UpperCenter, GADBannerSize.SMART_BANNER);
        // The banner is not shown on load; HandleOnAdLoaded decides from showad instead.
        _banner.ShowOnLoad = false;
        _banner.OnLoadedAction += HandleOnAdLoaded;
        _banner.OnFailedLoadingAction += HandleOnAdFailedToLoad;

        GoogleMobileAd.OnInterstitialClosed += OnInterstitialClosed;
        GoogleMobileAd.LoadInterstitialAd();

        _prevShowad = false;
        
        ShowAdmob.showad = true;
        ShowAdmob.hide = false;
    }

    void OnInterstitialClosed()
    {
        admobCount++;
        // Counts every closed interstitial; on the third, sixth and so on the cancel-ads popup
        // opens.
        if (admobCount % 3 == 0)
        {
            
            PhotoSelector.Instance.CancelAdsPopup.SetActive(true);    
        }
        _banner.Show();
    }

    private void interstitialAd_OnAdClosed(object sender, System.EventArgs e)
    {
        GoogleMobileAd.LoadInterstitialAd();
    }


    public bool isAdOnScreen()
    {
        return isBannerVisible;
    }



    // Update is called once per frame
    void Update() {
        // hide is the input; showad is derived from it every frame before any switching.
        showad = !hide;

        // A visible banner while ads are unwanted forces _prevShowad to true, so the comparison
        // below runs HideASAP even when the last recorded state was already false.
        if (isBannerVisible && !showad)
            _prevShowad = true;

        if (_prevShowad != showad) {
            _prevShowad = showad;
            Debug.Log("ShowAd: switchto: " + showad);
            if (showad) {
                ShowASAP();
                isBannerVisible = true;
            }
            else {
                HideASAP();
                isBannerVisible = false;
            }
        }

        // A refresh request waits until ads are wanted, then is consumed once.
        if (ShowAdmob.refreshad && ShowAdmob.showad)
        {
            refreshad = false;
            RefreshBanner();
        }
    }

    public void HandleOnAdLoaded(GoogleMobileAdBanner adBanner)
    {
        Debug.Log("Loaded!\n");

        if (ShowAdmob.showad == true)
        {
            _banner.Show();
            isBannerVisible = true;
        }
        else
        {
            _banner.Hide();
            isBannerVisible = false;
        }

    }

    public void HandleOnAdFailedToLoad(GoogleMobileAdBanner adBanner)
    {
        // A failed load retries at once by refreshing the same banner.
        RefreshBanner();
    }
    
    void RefreshBanner()
    {
        if (null != _banner)
        {
            _banner.Refresh();
        }
        else
        {
            // With no banner yet a new one is created, but without the load handlers attached in
            // Start.
            _banner = GoogleMobileAd.CreateAdBanner(TextAnchor.UpperCenter, GADBannerSize.SMART_BANNER);
            _banner.ShowOnLoad = false;
        }
    }

    public void ShowInterstitialAd()
    {
        // VIP players never get interstitials.
        if (PlayerPrefs.GetInt(GooglePaymentManager.VIP_VERSION, 0) > 0)
            return;
        try
        {
            // If none is ready StartInterstitialAd is called instead; any exception is logged and
            // rethrown to the caller.
            if (GoogleMobileAd.IsInterstitialReady)
            {
                GoogleMobileAd.ShowInterstitialAd();
            }
            else
            {
                GoogleMobileAd.StartInterstitialAd();
            }
        }
        catch (System.Exception e)
        {
            Debug.Log(e.Message);
            throw;
        }

    }
}
