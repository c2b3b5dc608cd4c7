// Stand-in for the AdMob plug-in (GoogleMobileAd): banners and interstitials that load a tick
// after they are asked for and record being shown; nothing ever fails by itself.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum GADBannerSize { BANNER, SMART_BANNER }

public static class GoogleMobileAd
{
    /// <summary>For tests: the banner last made, and how many interstitials have shown.</summary>
    public static GoogleMobileAdBanner lastBanner;
    public static int interstitialsShown;
    public static bool IsInterstitialReady;
    public static event Action OnInterstitialClosed;
    static bool loading, showing, showWhenLoaded;
    static readonly List<(int ticks, Action action)> later = new List<(int, Action)>();

    /// <summary>Runs the action on the n-th Engine.Tick from now.</summary>
    internal static void After(int ticks, Action action)
    {
        later.Add((ticks, action));
        Engine.Tick -= Step;
        Engine.Tick += Step;
    }

    static void Step()
    {
        var due = new List<Action>();
        for (int i = 0; i < later.Count; i++)
        {
            later[i] = (later[i].ticks - 1, later[i].action);
            if (later[i].ticks <= 0) due.Add(later[i].action);
        }
        later.RemoveAll(l => l.ticks <= 0);
        foreach (var a in due) a();
    }

    public static void Init() => Debug.Log("GoogleMobileAd: init");
    /// <summary>
    /// Unit IDs are ignored in this stub, while the plug-in uses them in its ad requests.
    /// </summary>
    public static void SetBannersUnitID(string android, string ios, string wp) { }
    public static void SetInterstisialsUnitID(string android, string ios, string wp) { }

    public static GoogleMobileAdBanner CreateAdBanner(TextAnchor anchor, GADBannerSize size)
    {
        lastBanner = new GoogleMobileAdBanner();
        // Here the banner always loads one tick later, whereas a real AdMob banner loads over the
        // network and can fail.
        After(1, lastBanner.Load);
        return lastBanner;
    }

    public static void LoadInterstitialAd()
    {
        if (loading || IsInterstitialReady) return;
        loading = true;
        // The interstitial always becomes ready one tick later here; a real AdMob load can fail.
        After(1, () =>
        {
            loading = false;
            IsInterstitialReady = true;
            if (showWhenLoaded) ShowInterstitialAd();
        });
    }

    public static void StartInterstitialAd()
    {
        showWhenLoaded = true;
        if (IsInterstitialReady) ShowInterstitialAd();
        else LoadInterstitialAd();
    }

    public static void ShowInterstitialAd()
    {
        if (!IsInterstitialReady || showing) return;
        showing = true;
        showWhenLoaded = false;
        interstitialsShown++;
        Debug.Log("GoogleMobileAd: interstitial shown");
        After(3, () =>
        {
            showing = IsInterstitialReady = false;
            Debug.Log("GoogleMobileAd: interstitial closed");
            OnInterstitialClosed?.Invoke();
        });
    }
}

public class GoogleMobileAdBanner
{
    public bool ShowOnLoad = true;
    public bool IsVisible, IsLoaded;
    public int refreshes;
    public event Action<GoogleMobileAdBanner> OnLoadedAction, OnFailedLoadingAction;

    internal void Load()
    {
        IsLoaded = true;
        OnLoadedAction?.Invoke(this);
        if (ShowOnLoad) Show();
    }

    public void Show() { IsVisible = true; Debug.Log("GoogleMobileAdBanner: show"); }
    public void Hide() { IsVisible = false; Debug.Log("GoogleMobileAdBanner: hide"); }
    public void Refresh() { refreshes++; GoogleMobileAd.After(1, Load); }
    /// <summary>Test hook: the load fails.</summary>
    public void FailLoad() => OnFailedLoadingAction?.Invoke(this);
}
