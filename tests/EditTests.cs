// The editing screen's jobs (EditTool, and the older EditToolForShare) through the host.
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class EditTests : AppTest
{
    static readonly Color32 Red = new Color32(200, 0, 0, 255);
    // 1600x900, blue, red in its top-left 400x300: 800x450 once scaled down, red where x < 200, y >= 300.
    static Texture2D Wide => Picture(1600, 900, Blue, (0, 0, 400, 300, Red));

    /// <summary>
    /// Saves the photo under the data folder and passes its path to the host as the picked photo.
    /// It then loads the scene, waits half a second and runs the extra lines.
    /// </summary>
    void Open(Texture2D photo, string scene, params string[] more)
    {
        Run("photo " + Save(photo, "photo.png"), "scene " + scene, "wait 0.5");
        Run(more);
    }

    /// <summary>
    /// Reads the shown texture from EditTool, or from EditToolForShare when the scene has no
    /// EditTool.
    /// </summary>
    static Texture2D Edited => (Find<EditTool>()?.editImage ?? Find<EditToolForShare>().editImage).sprite.texture;

    static void Colours(Texture2D t, params (int x, int y, Color32 c)[] px)
    {
        foreach (var p in px) Assert.Equal(p.c, (Color32)t.GetPixel(p.x, p.y));
    }

    /// <summary>
    /// Repeats one host line n times so that a drag or a scale is held across many frames.
    /// </summary>
    static string[] Times(int n, string line) => Enumerable.Repeat(line, n).ToArray();

    [Fact]
    public void OpenScalesDownAndFitsThePhoto()
    {
        Open(Wide, "EditingScene");
        var t = Edited;
        var e = Find<EditTool>();
        Assert.Equal((800, 450), (t.width, t.height));
        Colours(t, (100, 400, Red), (300, 400, Blue), (100, 200, Blue));
        var size = e.editImage.rectTransform.sizeDelta;
        // The 800x450 picture is fitted to a width of 1030, so its height is 1030 * 450 / 800 =
        // 579.375. The corner points sit at plus or minus half of each size.
        Assert.Equal(new Vector2(1030, 579.375f), size);
        Assert.Equal(new Vector3(-515, 289.6875f, 0), e.Points[0].localPosition);
        Assert.Equal(new Vector3(515, -289.6875f, 0), e.Points[3].localPosition);
        // The mask starts at the image's size and centred on it.
        Assert.Equal(size, e.maskRect.sizeDelta);
        Assert.Equal(Vector3.zero, e.maskRect.localPosition);
    }

    [Fact]
    public void RotateTurnsAQuarterEitherWay()
    {
        Open(Wide, "EditingScene", "click EditTool.ChangeRotateDirection 1", "click EditTool.RotateImage editImage");
        var t = Edited;
        // Direction 1 moves the red top-left block to the top right of the 450x800 result.
        // Direction 0 below turns it back to the first layout.
        Assert.Equal((450, 800), (t.width, t.height));
        Colours(t, (400, 700, Red), (100, 700, Blue), (400, 500, Blue));
        // The mask's child image shows the same texture object as the edited image.
        Assert.Same(t, Obj("maskChildRect").GetComponent<UnityEngine.UI.Image>().sprite.texture);
        Run("click EditTool.ChangeRotateDirection 0", "click EditTool.RotateImage editImage");
        t = Edited;
        Assert.Equal((800, 450), (t.width, t.height));
        Colours(t, (100, 400, Red), (300, 400, Blue), (100, 200, Blue));
    }

    [Fact]
    public void CropToTheMaskSetByACornerOrByMoveOrScale()
    {
        // The bottom-right corner dragged to the centre: the top-left quarter.
        Open(Wide, "EditingScene", "click EditTool.ActivateEditElements", "touch 540 960", "click EditTool.DragPoint 4", "release", "click EditTool.CutImage");
        var t = Edited;
        // In the top-left quarter the red block covers x < 200 and only its upper rows, so (100,
        // 20) near the bottom is blue.
        Assert.Equal((400, 224), (t.width, t.height));
        Colours(t, (100, 200, Red), (300, 200, Blue), (100, 20, Blue));
        // Cutting hides the mask.
        Assert.False(Obj("maskRect").activeSelf);

        // Pinched down to its least (300 units), then moved into the top-left corner. The fingers'
        // move ends no frame, so the click's frame sees it.
        Open(Wide, "EditingScene", "click EditTool.ActivateEditElements", "touch 40 960 1040 960", "touch 490 960 590 960", "click EditTool.MoveOrScale maskRect");
        Assert.Equal(new Vector2(300, 300), Obj("maskRect").GetComponent<RectTransform>().sizeDelta);
        // Sixty frames of dragging from the screen's top-left corner put the 300-unit mask at the
        // photo's top left. 300 units of the 1030-unit display are 300 * 800 / 1030 ≈ 233 pixels.
        Run(Times(60, "click EditTool.MoveOrScale maskRect").Prepend("touch 0 1920").Append("release").Append("click EditTool.CutImage").ToArray());
        t = Edited;
        Assert.Equal((233, 233), (t.width, t.height));
        Colours(t, (100, 200, Red), (220, 200, Blue), (100, 20, Blue));
    }

    [Fact]
    public void PanelOpensAndClosesAndCancelBringsThePhotoBack()
    {
        Open(Wide, "EditingScene", "click EditTool.ActivateEditElements", "wait 0.5");
        var e = Find<EditTool>();
        // The panel opens fully (y scale 1) and the edit button switches to its second sprite.
        Assert.Equal((true, true, 1f), (e.editElementsRect.gameObject.activeSelf, e.maskRect.gameObject.activeSelf, e.editElementsRect.localScale.y));
        Assert.Same(e.EditBSprites[1], e.EditBImage.sprite);
        // Cancel undoes both the rotation and the cut, bringing back selectedTexture, while the
        // mask stays shown.
        Run("click EditTool.RotateImage editImage", "click EditTool.CutImage", "click EditTool.CancelAllChanges");
        Assert.Same(EditTool.selectedTexture, e.editImage.sprite.texture);
        Assert.True(e.maskRect.gameObject.activeSelf);
        Run("click EditTool.ActivateEditElements", "wait 0.5");
        // A second toggle hides the panel and the mask, resets the tint to white and restores the
        // first button sprite.
        Assert.Equal((false, false, Color.white), (e.editElementsRect.gameObject.activeSelf, e.maskRect.gameObject.activeSelf, e.editImage.color));
        Assert.Same(e.EditBSprites[0], e.EditBImage.sprite);
    }

    [Fact]
    public void DoneWithOnePhotoOpensTheSwapperWithIt()
    {
        Open(Wide, "EditingScene", "click EditTool.RotateImage editImage");
        var t = Edited;
        // With one photo, EndEdit passes the very texture object it edited, still rotated to
        // 450x800, to the swap scene.
        Run("click EditTool.EndEdit", "wait 1");
        Assert.Equal("2DFaceSwapper", SceneManager.GetActiveScene().name);
        Assert.Equal((450, 800), (SwapFaces.editedTexture.width, SwapFaces.editedTexture.height));
        Assert.Same(t, SwapFaces.editedTexture);
    }

    [Fact]
    public void DoneWithTwoPhotosMergesThemAndKeepsBothRecent()
    {
        Run("wait 3", "click SplashPage.LoadNext", "wait 2", "click MenuControl.SelectTwoImages");
        Open(Wide, "EditingScene", "click EditTool.EndEdit", "wait 1");
        // After the first of two photos the index moves to 1 and the first price is 1.
        Assert.Equal((1, 1, "2DFaceSwapper"), (PhotoSelector.CurrentIndex, PhotoSelector.FirstPrice, SceneManager.GetActiveScene().name));
        Open(Picture(600, 800, Skin), "EditingScene", "click EditTool.EndEdit", "wait 1");
        var t = SwapFaces.editedTexture;
        // Both pictures sit at height 449. The 600x800 photo scaled to that height is 600 * 449 /
        // 800 = 336.75, so about 337 wide, and 800 + 337 = 1137.
        Assert.Equal((1137, 449, 1), (t.width, t.height, PhotoSelector.SecondPrice));
        // Red from the first photo stays on the left, and the second photo's skin fills the right
        // past x = 800.
        Colours(t, (100, 400, Red), (700, 100, Blue), (900, 200, Skin));
        var recent = new Texture2D(2, 2);
        // The recent-photo files are written to the temporary cache, and oldimg1 holds the 800x449
        // picture.
        recent.LoadImage(File.ReadAllBytes(Application.temporaryCachePath + "/oldimg1.png"));
        Assert.Equal((800, 449), (recent.width, recent.height));
        Assert.True(File.Exists(Application.temporaryCachePath + "/oldimg0.png"));
    }

    [Fact]
    public void BackClearsThePhotos()
    {
        Run("wait 3", "click SplashPage.LoadNext", "wait 2", "click MenuControl.SelectTwoImages");
        Open(Wide, "EditingScene", "click EditTool.BackToMenu", "wait 1");
        Assert.Equal("2DFaceSwapper", SceneManager.GetActiveScene().name);
        // Back clears the selected texture and leaves two-photo mode.
        Assert.Null(EditTool.selectedTexture);
        Assert.False(MenuControl.isTwoImages);
    }

    [Fact]
    public void OlderEditToolForShare()
    {
        Run("wait 3", "click SplashPage.LoadNext", "wait 2", "click MenuControl.SelectTwoImages");
        Open(Wide, "EditToolForShare");
        // The older tool fits the full 1600x900 photo to a width of 1080, so its height is 1080 *
        // 900 / 1600 = 607.5.
        Assert.Equal(new Vector2(1080, 607.5f), Find<EditToolForShare>().editImage.rectTransform.sizeDelta);
        Run("click EditToolForShare.RotateImage editImage");
        // This tool keeps the photo at full size, so a quarter turn gives 900x1600.
        Assert.Equal((900, 1600), (Edited.width, Edited.height));
        Run(Times(60, "click EditToolForShare.DragPoint 1").Prepend("touch 0 1920").Append("release").Append("click EditToolForShare.CutImage").ToArray());
        var t = Edited;
        Run("click EditToolForShare.EndEdit", "wait 1");
        // EndEdit keeps the cut texture as firstTexture for the second photo.
        Assert.Same(t, EditToolForShare.firstTexture);
        Open(Picture(600, 800, Skin), "EditToolForShare", "click EditToolForShare.EndEdit", "wait 1");
        Assert.Equal((1038, 800), (SwapFaces.editedTexture.width, SwapFaces.editedTexture.height));
        // The second photo's skin colour at x = 1000 shows that it sits on the right of the
        // 1038x800 result.
        Colours(SwapFaces.editedTexture, (1000, 400, Skin));
        Open(Wide, "EditToolForShare", "click EditToolForShare.BackToMenu", "wait 1");
        // Back returns to the swap scene in one-photo mode.
        Assert.Equal(("2DFaceSwapper", false), (SceneManager.GetActiveScene().name, MenuControl.isTwoImages));
    }
}
