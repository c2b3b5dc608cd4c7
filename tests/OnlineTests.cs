// Tests of the online pictures: downloads, the house advert, the star of the day and
// the web photo search, all through the content server stand-in.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class OnlineTests : AppTest, IDisposable
{
    /// <summary>
    /// Set by Serve and shut down on disposal. A test can also shut it down early to cut off the
    /// network.
    /// </summary>
    ContentServer server;

    /// <summary>
    /// Shuts down the server, if one was started, before the base cleanup runs.
    /// </summary>
    void IDisposable.Dispose() { server?.Dispose(); Dispose(); }

    /// <summary>Starts the server on pictures name0.png.. (widths 120, 121, ..).</summary>
    void Serve(string name, int count)
    {
        // The web folder under the data folder is what the server serves.
        var dir = Directory.CreateDirectory(Path.Combine(data, "web")).FullName;
        for (int i = 0; i < count; i++) Save(Picture(120 + i, 90, Blue), "web/" + name + i + ".png");
        server = new ContentServer(dir);
        // The proxy variable routes the app's requests, whatever host they name, to the local
        // server's port.
        Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + server.Port);
    }

    void Open(string name, int count)
    {
        Serve(name, count);
        Run("wait 3", "click SplashPage.LoadNext", "wait 2");
    }

    /// <summary>
    /// Gives one width per result slot, with 0 for a disabled slot.
    /// </summary>
    static int[] Widths(WebSearch web) => web.WebImages.Select(i => i.enabled ? i.sprite.texture.width : 0).ToArray();

    static int EditorWidth() => Obj("editImage").GetComponent<UnityEngine.UI.Image>().sprite.texture.width;

    [Fact]
    public void WebSearchPagesAndOpensThePictureForTwoLols()
    {
        Open("cat", 9);
        Run("set InputField.text cat", "click WebSearch.SaveWordSearch", "wait 2");
        var web = Find<WebSearch>();
        // Nine pictures at seven per page: the first page holds widths 120 to 126, and the next
        // page holds 127 and 128 with the rest empty.
        Assert.Equal(Enumerable.Range(120, 7), Widths(web));
        Assert.True(web.nextB.activeSelf && !web.previousB.activeSelf);
        Run("click WebSearch.LoadImagesB true", "wait 2");
        Assert.Equal(new[] { 127, 128, 0, 0, 0, 0, 0 }, Widths(web));
        Assert.True(web.previousB.activeSelf && !web.nextB.activeSelf);
        // Cancelling a selection hides both the selected view and the accept button.
        Run("click WebSearch.LoadImagesB false", "wait 2", "click WebSearch.SelectImage 5", "wait 1", "click WebSearch.CancelImage");
        Assert.False(web.selectedImage.activeSelf || web.AcceptButton.activeSelf);
        web.SelectImage(2);
        // The accept button may only show once the preview has a sprite.
        Assert.True(!web.AcceptButton.activeSelf || web.ImagePreview.sprite != null); // no accepting before the picture is in
        Run("wait 1");
        Assert.Equal(122, web.ImagePreview.sprite.texture.width);

        // Fewer than seven found fill part of the page; a failed search ends the wait too.
        Run("set InputField.text cat1", "click WebSearch.SaveWordSearch", "wait 1");
        // The search "cat1" finds one picture, the one 121 wide.
        Assert.Equal(new[] { 121, 0, 0, 0, 0, 0, 0 }, Widths(web));
        Assert.False(web.WaitTextGameObject.activeSelf || web.nextB.activeSelf || web.previousB.activeSelf);
        // With the server gone, the search fails, but the wait text is still hidden.
        server.Dispose();
        Run("click WebSearch.SaveWordSearch", "wait 1");
        Assert.False(web.WaitTextGameObject.activeSelf);
        Run("click WebSearch.AcceptImage ImagePreview", "wait 1");
        // Accepting costs two lols (50 to 48), opens the 122-wide picture in the editor, and makes
        // it both selectedTexture and photos1.
        Assert.Equal(48, PlayerPrefs.GetInt("lols"));
        Assert.Equal(122, EditorWidth());
        Assert.Same(EditTool.selectedTexture, PhotoSelector.photos1);
    }

    [Fact]
    public void StarDayFillsThumbnailsAndOpensTheChosenPicture()
    {
        Open("star", 3);
        var star = Find<StarDay>();
        var thumbs = Enumerable.Range(0, 6).Select(i => star.ImagesContent.GetChild(i).gameObject).ToArray();
        // Three pictures fill three of the six thumbnails, and the first one is shown.
        Assert.Equal(new[] { true, true, true, false, false, false }, thumbs.Select(t => t.activeSelf));
        Assert.Equal(120, star.selectedImage.sprite.texture.width);
        // 1, on to 2, on wraps to 0, back wraps to 2.
        Run("click StarDay.SelectImage 1", "click StarDay.NextImage", "click StarDay.NextImage", "click StarDay.PrevImage", "click StarDay.SetImage", "wait 1");
        // The walk ends on picture 2, which is 122 wide.
        Assert.Equal(122, EditorWidth());
    }

    [Fact]
    public void AdvertRetriesUntilTheServerAnswers()
    {
        Run("wait 3", "click SplashPage.LoadNext", "wait 1");
        var ad = Find<CustomAdvert>();
        // No server is running yet, so the first attempt fails.
        Assert.True(ad.connection_failed);
        Serve("ad", 0); // an answer with no advert in it is retried too
        Run("wait 4");
        Save(Picture(120, 90, Blue), "web/ad0.png");
        // Within the next four seconds a retry finds the new file and loads it.
        Run("wait 4");
        Assert.True(ad.ad_ready);
        Assert.Equal(120, ad.ad_spr.texture.width);
        Assert.EndsWith("/pictures/ad0.png", ad.adlink);
    }

    [Fact]
    public void DownloaderKeepsFilesInTheCache()
    {
        Open("pic", 1);
        var d = Downloader.instance;
        var url = "http://swapface.example/pictures/pic0.png";
        // Each call returns an object whose texture, text or error is filled once the request
        // ends.
        var png = d.Download(url, "a.png");
        var txt = d.Download("http://swapface.example/getAdvert.php", "a.txt", true);
        Run("wait 1");
        Assert.Equal(120, png.outputTexture.width);
        Assert.Contains("pic0.png", txt.outputText);
        server.Dispose();
        // With the server gone, requests for the cached names a.png and a.txt are still answered
        // from the cache despite a bad url. The call passing true and DownloadAdvert report an
        // error instead.
        var pipes = new[] { d.Download("x", "a.png"), d.Download("x", "a.txt"), d.Download(url, "a.png", true), d.DownloadAdvert(url) };
        Run("wait 1");
        Assert.Equal(120, pipes[0].outputTexture.width);
        Assert.Equal(txt.outputText, pipes[1].outputText);
        Assert.All(pipes.Skip(2), p => Assert.NotNull(p.error));
    }
}
