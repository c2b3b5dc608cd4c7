// Tests of sharing, saving and rating: the share panel, the screenshot shares, crop and
// share, the video encoder, the progress object and the popups.
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ShareTests : AppTest
{
    /// <summary>
    /// Each test starts in the swap scene, one second after the splash's start button.
    /// </summary>
    public ShareTests() => Run("wait 3", "click SplashPage.LoadNext", "wait 1");

    /// <summary>
    /// Reads a text file the app wrote into a folder under the data folder, such as the outbox.
    /// </summary>
    string Box(string folder, string file) => File.ReadAllText(Path.Combine(data, folder, file));

    [Fact]
    public void TogglingOpensAndClosesThePanel()
    {
        Run("open SaveButton", "click ShareMenu.Toggle", "wait 2");
        var share = Find<ShareMenu>();
        // Open, the panel is about 1065 units tall and the button shows its second sprite.
        Assert.InRange(share.back.sizeDelta.y, 1060, 1070);
        Assert.Same(share.ButtonSprites[1], share.ShareButtonImage.sprite);
        Run("click ShareMenu.Toggle", "wait 2");
        Assert.False(share.back.gameObject.activeSelf);
        Assert.Same(share.ButtonSprites[0], share.ShareButtonImage.sprite);
    }

    [Fact]
    public void EachIconHandsTheScreenshotToItsService()
    {
        Run("open SaveButton", "click ShareMenu.ClickIcon btn_facebook", "wait 1");
        Assert.True(Obj("ShareBonusPopup").activeSelf);
        // Switching the language to French changes the text sent with the next shares.
        Application.systemLanguage = SystemLanguage.French;
        Run("close ShareBonusPopup", "click ShareMenu.ClickIcon btn_twitter", "click ShareMenu.ClickIcon btn_instagram", "click ShareMenu.ClickIcon btn_more", "wait 1");
        Assert.Contains("Change ton visage", Box("outbox", "2-twitter.txt"));
        Run("close ShareBonusPopup", "click ShareMenu.ClickIcon btn_save", "wait 1");
        // Saving shows the save popup instead of the share bonus popup.
        Assert.False(Obj("ShareBonusPopup").activeSelf);
        Assert.True(Obj("SavePopup").activeSelf);
        // Outbox files are numbered in share order and named after their service, while the save
        // went to the gallery.
        Assert.Equal(new[] { "1-facebook", "2-twitter", "3-instagram", "4-share" }.Select(n => n + ".png"),
            Directory.GetFiles(Path.Combine(data, "outbox"), "*.png").Select(Path.GetFileName).OrderBy(n => n));
        Assert.True(File.Exists(Path.Combine(data, "gallery", "1-camOV.png")));
        // After the screenshot, every image under the photo selector is enabled again and
        // logo_share is hidden again.
        Assert.All(Find<PhotoSelector>().GetComponentsInChildren<Image>(), i => Assert.True(i.enabled));
        Assert.False(Obj("logo_share").GetComponent<Image>().enabled);
    }

    [Fact]
    public void CropAndShareSavesTheCroppedPictureAndComesBackWithTheResult()
    {
        var swapped = Picture(600, 400, Blue);
        // A known swapped sprite is planted so that its texture can be checked once the crop is
        // over.
        Find<SwapFaces>()._swappedSprite = Sprite.Create(swapped, new UnityEngine.Rect(0, 0, 600, 400), Vector2.one / 2);
        Run("open SaveButton", "click ShareMenu.CropAndShare btn_save", "wait 1");
        // CropAndShare opens the editor in share mode.
        Assert.True(EditTool.IsShare);
        Run("click EditTool.EndEdit", "wait 1");
        // Saving writes exactly one crazyface_ jpg into external storage and reports that path to
        // the gallery.
        var saved = Directory.GetFiles(Path.Combine(data, "external"), "crazyface_*.jpg").Single();
        Assert.Equal(saved, com.crispy.videoencoder.VideoEncoder.LastGalleryUpdate);
        Assert.True(Obj("SavePopup").activeSelf);
        Assert.False(EditTool.IsShare);
        var swap = Find<SwapFaces>();
        // Coming back restores the original swapped texture, not the cropped one, and shows it.
        Assert.Same(swapped, swap._swappedSprite.texture);
        Assert.Same(swap._swappedSprite, swap.newImage.sprite);
        Assert.True(swap.saveB.activeSelf);
        Run("click ShareMenu.CropAndShare btn_more", "wait 1", "click EditTool.EndEdit", "wait 1");
        // The btn_more route writes its cropped picture into the outbox as a single png.
        Assert.Single(Directory.GetFiles(Path.Combine(data, "outbox"), "*.png"));
        Assert.Same(swapped, Find<SwapFaces>()._swappedSprite.texture);
    }

    [Fact]
    public void VideoEncoderCallsReachThePlugin()
    {
        Assert.False(VideoEncoder.IsInited());
        VideoEncoder.StartEncoder("v.mp4", false, 30, 8, 8, 0);
        VideoEncoder.AddFrame("f");
        VideoEncoder.AddFrameJPG(new byte[3], 3);
        VideoEncoder.FlushMem();
        var file = VideoEncoder.StopVideoEncoder();
        Assert.True(VideoEncoder.IsInited());
        Assert.Equal(Path.Combine(VideoEncoder.GetExternalStorage(), "v.mp4"), file);
        // AddFrame and AddFrameJPG count one frame each, so two are recorded, and FlushMem adds
        // none.
        Assert.Equal("frames: 2\n", File.ReadAllText(file));
    }

    [Fact]
    public void ProgressShowsWhileAMonitorIsActiveOrAShareRuns()
    {
        var progress = Obj("ShareProgress");
        // The progress object follows whether the Processing object is active.
        Run("open Processing");
        Assert.True(progress.activeSelf);
        Run("close Processing");
        Assert.False(progress.activeSelf);
        // Setting inshare alone brings the progress back within the next frames.
        ProgressMonitor.inshare = true;
        Run("wait 0.1");
        Assert.True(progress.activeSelf);
    }

    [Fact]
    public void ErrorPopupShowsItsText()
    {
        Obj("ErrorPopup").GetComponent<PopupError>().text = "No network";
        Run("open ErrorPopup");
        Assert.Equal("No network", Obj("ErrorText").GetComponent<Text>().text);
        Run("click PopupError.Close");
        Assert.False(Obj("ErrorPopup").activeSelf);
    }

    [Fact]
    public void RateSendsLowRatesByMailAndHighOnesToTheStore()
    {
        var stars = Obj("RatePopup").GetComponent<PopupRate>().stars;
        Run("open RatePopup", "click PopupRate.SelectStar 2", "click PopupRate.Close");
        // Closing without rating stores no rated key.
        Assert.False(Obj("RatePopup").activeSelf || PlayerPrefs.HasKey("rated"));
        Run("open RatePopup");
        Assert.Equal(4, stars.Count(s => s.gameObject.activeSelf));
        Run("click PopupRate.SelectStar 2", "click PopupRate.Rate");
        // Two stars send a mail to the low-rate address, close the popup and set rated to 1.
        Assert.Contains("recipients: " + Constants.EMAIL_LOW_RATE_ME, Box("outbox", "1-mail.txt"));
        Assert.False(Obj("RatePopup").activeSelf);
        Assert.Equal(1, PlayerPrefs.GetInt("rated"));
        Run("open RatePopup", "click PopupRate.SelectStar 5", "click PopupRate.Rate");
        // Five stars open the store page instead.
        Assert.Equal(Constants.RATE_APP_URL, Application.lastOpenedURL);
    }
}
