// The start's jobs: Splash and the detector's preload, low memory, the scene loader, coins kept.
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StartTests : AppTest
{
    [Fact]
    public void SplashPreloadsThenLoadsTheSwapScene()
    {
        // Half a second in, Splash is still loading and the start button is hidden.
        Run("wait 0.5");
        Assert.Equal("Splash", Engine.ActiveScene);
        Assert.True(Obj("Loading").activeSelf);
        Assert.False(Obj("StartButton").activeSelf);
        Run("wait 0.7"); // the detector's thread starts after a second; frames take no real time
        // Waits up to five real seconds for the detector's thread to finish.
        Assert.True(SpinWait.SpinUntil(() => SplashPage.faceLandmarkDetector.doneProccess, 5000));
        Run("wait 0.1");
        Assert.True(Obj("StartButton").activeSelf);
        Assert.False(Obj("Loading").activeSelf);
        var loader = DlibLoader.Instance;
        var detector = loader.faceLandmarkDetector;
        Assert.NotNull(detector);

        Find<SplashPage>().LoadNext(); // the start button
        Assert.True(Obj("Loading").activeSelf);
        Run("wait 0.1");
        Assert.Equal("2DFaceSwapper", Engine.ActiveScene);
        // The loader survives the scene change, and reloading Splash neither duplicates it nor
        // replaces its detector.
        Assert.Same(loader, Find<DlibLoader>());
        Run("scene Splash", "wait 0.1");
        Assert.Single(Engine.Objects(), g => g.GetComponent<DlibLoader>() != null);
        Assert.Same(loader, Find<DlibLoader>());
        Assert.Same(detector, loader.faceLandmarkDetector);
    }

    [Fact]
    public void LowMemoryOpensThePopupInstead()
    {
        // At 512 MB of memory no detector is loaded, and the start leads to the low-memory popup
        // instead of the swap scene.
        Run("set SystemInfo.systemMemorySize 512", "wait 3", "click SplashPage.LoadNext", "wait 1");
        Assert.Null(SplashPage.faceLandmarkDetector);
        Assert.False(Obj("StartButton").activeSelf);
        Assert.Equal("Splash", Engine.ActiveScene);
        Assert.True(Obj("LowRamPopup").activeSelf);
        Run("click LowRamPopup.Close");
        Assert.False(Obj("LowRamPopup").activeSelf);
        Run("click SplashPage.LoadNext");
        Assert.True(Obj("LowRamPopup").activeSelf);
    }

    [Fact]
    public void SceneLoaderSwitchesToTheSwapScene()
    {
        // The loader scene moves on to the swap scene within a tenth of a second.
        Run("scene SwapFaceSceneLoader", "wait 0.1");
        Assert.Equal("2DFaceSwapper", Engine.ActiveScene);
    }

    [Fact]
    public void CoinsAreKept()
    {
        Run("scene 2DFaceSwapper");
        var label = Obj("LolsText").GetComponent<Text>();
        Assert.Equal("50", label.text);
        // A spend that fits returns true and updates the label straight away.
        Assert.True(ShopManager.Instance.ModLols(-30));
        Assert.Equal("20", label.text);

        // Resetting the engine and starting the host again restart the app, and the balance of 20
        // is read back from prefs.
        Engine.Reset();
        Host.Start();
        Run("scene 2DFaceSwapper");
        var shop = ShopManager.Instance;
        Assert.Equal(20, shop.lols);
        // Spending 21 out of 20 fails and leaves the stored balance alone.
        Assert.False(shop.ModLols(-21));
        Assert.Equal(20, PlayerPrefs.GetInt("lols", 0));
        // The static change updates prefs, the instance's balance and the label together.
        ShopManager.StaticModLols(5);
        Assert.Equal(25, PlayerPrefs.GetInt("lols", 0));
        Assert.Equal((25, "25"), (shop.lols, Obj("LolsText").GetComponent<Text>().text));
        shop.ModLols(1);
        Assert.Equal(26, PlayerPrefs.GetInt("lols", 0));
    }
}
