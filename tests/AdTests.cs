// The ads' jobs: banner, small screens, interstitials, video ads and the ad every fifth swap.
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

/// <summary>
/// Each test drives the app with Host scripts and then checks what the ad stubs recorded: banner
/// visibility and reloads, the interstitial count, and the last video placement with its reward.
/// </summary>
public class AdTests : AppTest
{
    /// <summary>
    /// The banner most recently made by the GoogleMobileAd stub; it is null when none was made, as
    /// NoBannerWithAdsRemoved expects.
    /// </summary>
    static GoogleMobileAdBanner Banner => GoogleMobileAd.lastBanner;

    /// <summary>
    /// The script waits on the splash scene, presses its load-next button, then waits for the next
    /// scene; "delads" set to 1 is the setting under which NoBannerWithAdsRemoved expects no
    /// banner.
    /// </summary>
    static void Start(bool adsRemoved = false)
    {
        if (adsRemoved) PlayerPrefs.SetInt("delads", 1);
        Run("wait 3", "click SplashPage.LoadNext", "wait 2");
    }

    [Fact]
    public void BannerShowsHidesAndRetries()
    {
        Start();
        Run("scene Splash", "wait 0.1");
        // Going back to Splash must leave exactly one object with ShowAdmob.
        Assert.Single(Engine.Objects(), g => g.GetComponent<ShowAdmob>() != null);
        Assert.True(Banner.IsVisible);
        ShowAdmob.hide = true;
        Run("wait 0.1");
        Assert.False(Banner.IsVisible);
        ShowAdmob.hide = false;
        Run("wait 0.1");
        Assert.True(Banner.IsVisible);
        // One failed load is expected to cause exactly one refresh.
        Banner.FailLoad();
        Assert.Equal(1, Banner.refreshes);
        // With ads removed, ShowASAP sets hide instead of showing the banner.
        PlayerPrefs.SetInt("delads", 1);
        Run("click ShowAdmob.ShowASAP", "wait 0.1");
        Assert.True(ShowAdmob.hide);
        Assert.False(Banner.IsVisible);
    }

    [Fact]
    public void NoBannerWithAdsRemoved()
    {
        Start(true);
        Assert.Null(Banner);
    }

    [Fact]
    public void SmallScreenHidesBannerWhileControllerEnabled()
    {
        Start();
        // At 720 pixels wide, the banner is hidden while CancelAdsPopup is open and comes back on
        // close, unless ads were removed.
        Screen.width = 720;
        Run("open CancelAdsPopup", "wait 0.5");
        Assert.False(Banner.IsVisible);
        Run("close CancelAdsPopup", "wait 0.1");
        Assert.True(Banner.IsVisible);
        PlayerPrefs.SetInt("delads", 1);
        Run("open CancelAdsPopup", "close CancelAdsPopup", "wait 0.1");
        Assert.False(Banner.IsVisible);
    }

    [Fact]
    public void EveryThirdInterstitialOpensCancelAds()
    {
        Start();
        var popup = Obj("CancelAdsPopup");
        // Each press raises the interstitial count by one, and the popup stays closed until the
        // third press; although hide is set before every press, the banner is visible again by the
        // end.
        for (int i = 1; i <= 3; i++)
        {
            Assert.False(popup.activeSelf);
            ShowAdmob.hide = true;
            Run("click ShowAdmob.ShowInterstitialAd", "wait 0.5");
            Assert.Equal(i, GoogleMobileAd.interstitialsShown);
        }
        Assert.True(popup.activeSelf);
        Assert.True(Banner.IsVisible);
        // With "lolpack4vipsave" set, a fourth press shows no interstitial, so the count stays at
        // 3.
        PlayerPrefs.SetInt("lolpack4vipsave", 1);
        Run("click ShowAdmob.ShowInterstitialAd", "wait 0.5");
        Assert.Equal(3, GoogleMobileAd.interstitialsShown);
    }

    /// <summary>
    /// AdClosed is private, so the ad code can reach it only by name on the receiver's object.
    /// </summary>
    class Receiver : MonoBehaviour { public string result; void AdClosed(string r) => result = r; }

    [Fact]
    public void VideoAdTellsTheGivenObject()
    {
        Start();
        Run("scene Splash", "wait 0.1");
        Assert.Single(Engine.Objects(), g => g.GetComponent<UnityAd>() != null);
        var receiver = new GameObject("Receiver").AddComponent<Receiver>();
        UnityAd.instance.ShowAdReward(receiver.gameObject);
        Assert.True(ShowAdmob.hide);
        Run("wait 0.5");
        // The rewarded video sets hide while it plays and clears it when it finishes, then hands
        // "Finished" to the given object.
        Assert.Equal(("rewardedVideo", "Finished", false), (Advertisement.lastPlacement, receiver.result, ShowAdmob.hide));
        receiver.result = null;
        UnityAd.instance.ShowAdSimple(receiver.gameObject);
        Run("wait 0.5");
        Assert.Equal(("defaultZone", "Finished"), (Advertisement.lastPlacement, receiver.result));
    }

    [Fact]
    public void FifthSwapPressShowsAnAdAndRewardedAdPays()
    {
        // A single-colour picture with no blocks; every swap below is followed by closing
        // NoFaceDetection.
        SwapFaces.editedTexture = Picture(60, 40, Blue);
        Start();
        for (int i = 0; i < 4; i++) Run("click SwapFaces.OnShuffleButton", "wait 2", "close NoFaceDetection");
        Assert.Null(Advertisement.lastPlacement);
        Run("click SwapFaces.OnShuffleButton");
        // After five presses only four "Sound: break" lines are logged, so the fifth press has not
        // played it before any wait.
        Assert.Equal(4, Debug.lines.Count(l => l == "Sound: break"));
        Run("wait 0.5");
        // The plain ad leaves lols at 50, and the rewarded watch then adds Constants.LOLS_FOR_ADS.
        Assert.Equal(("defaultZone", 50), (Advertisement.lastPlacement, Find<ShopManager>().lols));
        Run("click PhotoSelector.WatchAds 1", "wait 0.5");
        Assert.Equal(("rewardedVideo", 50 + Constants.LOLS_FOR_ADS), (Advertisement.lastPlacement, Find<ShopManager>().lols));
    }
}
