// The face swap: swap, one face or none, show original, save, back, shake, taps.
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The swap flow shared by the swap and talking-face tests.</summary>
public abstract class SwapFlow : AppTest
{
    /// <summary>
    /// A and B each hold one skin-coloured face-sized block at different places and in different
    /// colours.
    /// </summary>
    protected static readonly Color32 Skin2 = new Color32(200, 120, 90, 255);
    protected static Texture2D A => Picture(200, 300, Blue, (40, 60, 100, 140, Skin));
    protected static Texture2D B => Picture(200, 300, Blue, (40, 80, 120, 120, Skin2));
    /// <summary>A and B side by side in one photo.</summary>
    protected static Texture2D Faces => Picture(400, 300, Blue, (40, 60, 100, 140, Skin), (240, 80, 120, 120, Skin2));
    /// <summary>
    /// Presses the swap button and allows eight seconds for the swap to finish.
    /// </summary>
    protected static readonly string[] Press = { "click SwapFaces.OnShuffleButton", "wait 8" };

    /// <summary>Splash, then each photo through the editing screen (two: the two-photo edit), ending in 2DFaceSwapper.</summary>
    protected void Edit(params Texture2D[] photos)
    {
        Run("wait 3", "click SplashPage.LoadNext", "wait 2");
        if (photos.Length > 1) Run("click MenuControl.SelectTwoImages");
        // Each photo is saved as 0.png, 1.png and so on, then edited and ended in turn.
        for (int i = 0; i < photos.Length; i++)
            Run("photo " + Save(photos[i], i + ".png"), "scene EditingScene", "wait 1", "click EditTool.EndEdit", "wait 2");
    }

    /// <summary>
    /// Counts logged lines that match exactly, such as sound names.
    /// </summary>
    protected static int Count(string line) => Debug.lines.Count(l => l == line);
}

public class SwapTests : SwapFlow
{
    [Fact]
    public void SwapExchangesTheFacesForThePriceThenSaveAndBack()
    {
        Edit(A, B);
        Run(Press);
        var swap = Find<SwapFaces>();
        // A two-photo swap costs 2 lols (50 to 48), and the price then drops to 0.
        Assert.Equal((48, 0), (ShopManager.Instance.lols, PhotoSelector.Instance.CurrentPrice));
        // The swapped image is shown 870 units tall.
        Assert.Equal(870, swap.newImage.rectTransform.sizeDelta.y);
        Assert.True(swap.saveB.activeSelf && swap.saveB.GetComponent<ShareMenu>().open && PhotoSelector.Instance.talkingFace.gameObject.activeSelf);

        Run("click SwapFaces.SaveSwappedImageToGallery", "wait 0.3");
        var saved = new Texture2D(2, 2);
        saved.LoadImage(File.ReadAllBytes(Directory.GetFiles(Path.Combine(data, "gallery"), "*.png").Single()));
        // In the saved picture the left face area shows B's colour and the right one shows A's, so
        // the faces have changed places, while the background stays blue.
        Assert.Equal((Skin2, Skin, Blue), ((Color32)saved.GetPixel(90, 149), (Color32)saved.GetPixel(300, 149), (Color32)saved.GetPixel(5, 5)));
        // Saving hides the save button and grows the saved text to full size.
        Assert.False(swap.saveB.activeSelf);
        Assert.Equal(Vector3.one, swap.savedText.transform.localScale);

        Run("click SwapFaces.OnBackButton", "wait 1");
        // Back hands the swapped texture on as the next editedTexture and builds a fresh swapper,
        // and the following swap works on it.
        Assert.Same(swap._swappedSprite.texture, SwapFaces.editedTexture);
        Assert.NotSame(swap, Find<SwapFaces>());
        Assert.True(Obj("RecentPhotos").activeSelf && Obj("PhotoMenu").activeSelf && !MenuControl.isTwoImages);
        Run(Press);
        Assert.NotNull(Find<SwapFaces>()._swappedSprite);
    }

    [Fact]
    public void ShortOfLolsOpensTheShop()
    {
        Edit(A, B);
        // Spending 49 leaves 1 lol, less than the price of 2, so the shop opens and nothing is
        // charged.
        ShopManager.Instance.ModLols(-49);
        Run(Press);
        Assert.True(Obj("ShopPopup").activeSelf);
        Assert.Null(Find<SwapFaces>()._swappedSprite);
        Assert.Equal(1, ShopManager.Instance.lols);
    }

    [Fact]
    public void OneFaceOrNoneShowsItsMessageAndTakesNothing()
    {
        Edit(A, Picture(200, 300, Blue));
        Run(Press);
        Assert.True(Obj("OneFaceDetection").activeSelf && !Obj("NoFaceDetection").activeSelf);
        // With one face found, the one-face message shows, the price stays 2 and nothing is
        // charged.
        Assert.Equal((50, 2), (ShopManager.Instance.lols, PhotoSelector.Instance.CurrentPrice));

        // A blue 1600x1200 picture has no face in it.
        SwapFaces.editedTexture = Picture(1600, 1200, Blue);
        Run(Press); // the next swap waits for its own count of faces
        Assert.True(Obj("NoFaceDetection").activeSelf);
        var old = Find<SwapFaces>();
        Run("click SwapFaces.OnBackButton", "wait 1");
        // Back hides the one-face message, and the new swapper shows only the no-face message.
        Assert.False(Obj("OneFaceDetection").activeSelf);
        Assert.NotSame(old, Find<SwapFaces>());
        Run(Press);
        Assert.True(Obj("NoFaceDetection").activeSelf && !Obj("OneFaceDetection").activeSelf);
        Assert.Equal(50, ShopManager.Instance.lols);
    }

    [Fact]
    public void ShowOriginalAndTaps()
    {
        Edit(Faces);
        // A tap half a second into the swap adds a NeedRemove object and plays burn once, and that
        // object is gone once the swap ends.
        Run("click SwapFaces.OnShuffleButton", "wait 0.5", "tap 540 960");
        var photo = Obj("StonePhoto").transform;
        Assert.Single(photo.Cast<Transform>(), t => t.name == "NeedRemove");
        Assert.Equal(1, Count("Sound: burn"));
        Run("wait 8");
        Assert.DoesNotContain(photo.Cast<Transform>(), t => t.name == "NeedRemove");

        var swap = Find<SwapFaces>();
        // Each ShowOriginalPhoto call switches between the original and the swapped sprite.
        Run("click SwapFaces.ShowOriginalPhoto");
        Assert.Same(swap._originSprite, swap.newImage.sprite);
        Run("click SwapFaces.ShowOriginalPhoto");
        Assert.Same(swap._swappedSprite, swap.newImage.sprite);
        // A tap while the original is shown brings back the swapped sprite and vibrates once.
        Run("click SwapFaces.ShowOriginalPhoto", "tap 540 960");
        Assert.Same(swap._swappedSprite, swap.newImage.sprite);
        Assert.Equal(1, Handheld.vibrations);
        Run("click SwapFaces.ShowOriginalPhoto");
        Assert.Same(swap._originSprite, swap.newImage.sprite);

        // With all nine _isPlaying slots filled, a tap keeps the original shown, and the vibration
        // count reaches 3.
        for (int i = 0; i < 9; i++) PhotoSelector.Instance._isPlaying[i] = new GameObject();
        Run("tap 540 960");
        Assert.Same(swap._originSprite, swap.newImage.sprite);
        Assert.Equal(3, Handheld.vibrations);
    }

    [Fact]
    public void ShakeSwapsAgainOnlyAfterTheSwapEnds()
    {
        Edit(Faces);
        // A tap before any swap shows the shattered stone photo.
        Run("tap 540 960");
        Assert.True(Obj("StonePhotoShatter").activeSelf);
        // A second shake during the running swap is ignored, so break sounds only once.
        Run("shake", "wait 0.5", "shake", "wait 8");
        Assert.False(Obj("StonePhotoShatter").activeSelf);
        Assert.Equal(1, Count("Sound: break"));
        var first = Find<SwapFaces>()._swappedSprite.texture;
        // Once the swap has ended, a shake starts a new one.
        Run("shake");
        Assert.Equal(2, Count("Sound: break"));
        Run("wait 8");
        // Unity's == reports the first texture as null once it is destroyed, while the new swap
        // has its own texture.
        Assert.True(first == null && Find<SwapFaces>()._swappedSprite.texture != null);
    }
}
