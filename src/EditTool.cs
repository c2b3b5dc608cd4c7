/*
 * Drives a photo-editing screen: it loads the chosen photo, fits it to the canvas, and lets touch
 * input move, pinch-resize or corner-drag a rectangular mask over it, rotate the picture by 90
 * degrees and crop it to the mask. Start must run first, because it fits the picture and sets
 * _halfImageSize and the four corner handles that MoveImage, ScaleImage, DragPoint and CutImage
 * use as bounds. Update then keeps a border and the handles in step with the mask every frame.
 * EndEdit hands the result to the 2DFaceSwapper scene through static fields, either as one photo,
 * as the first or second of two photos merged side by side, or in share mode as a picture sent to
 * a sharing target or saved to storage. BackFromShare and BackToMenu reset that shared static
 * state before loading the scene again.
 */
using DG.Tweening;
using MyExtensions;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Advertisements;

public class EditTool : MonoBehaviour
{
    /// <summary>
    /// First photo in two-photo mode; EndEdit stores the cropped picture here while
    /// PhotoSelector.CurrentIndex is 0, and MergeTwoPhoto later draws it on the left.
    /// </summary>
    public static Texture2D firstTexture;
    /// <summary>
    /// Second photo in two-photo mode, merged to the right of firstTexture; BackFromShare and
    /// BackToMenu set it back to null.
    /// </summary>
    public static Texture2D secondTexture;
    /// <summary>
    /// The picture Start opens. CancelAllChanges re-runs Start, so this must still hold the
    /// unedited photo, which is why RotateImage never destroys it.
    /// </summary>
    public static Texture2D selectedTexture;

    /// <summary>
    /// Share mode: Start skips the downscale and opens the mask at once, CalculateScaleCoef keeps a
    /// 150-unit margin instead of 50, and EndEdit sends the crop to shareName's target.
    /// BackFromShare clears it.
    /// </summary>
    public static bool IsShare;
    /// <summary>
    /// Name of the pressed share button; EndEdit compares it with fixed button names, and a name
    /// matching none of them shares nothing before returning.
    /// </summary>
    public static string shareName;
    /// <summary>
    /// Texture CutImage reads pixels from: the opened photo after Start, the rotated one after
    /// RotateImage. Cropping replaces the sprite but leaves this field as it was.
    /// </summary>
    private Texture2D _editTexture;

    /// <summary>
    /// Half the displayed picture size in canvas units; these are the limits MoveImage and
    /// ScaleImage clamp to and the offset CutImage measures the mask from.
    /// </summary>
    private Vector2 _halfImageSize;
    /// <summary>
    /// Set by CutImage and cleared by CancelAllChanges; while it is set, ActivateEditElements
    /// leaves the mask hidden and the picture undimmed.
    /// </summary>
    private bool _isCropped;

    /// <summary>
    /// 1 rotates clockwise; any other value rotates counterclockwise (see RotateTextureGrid).
    /// </summary>
    private int _rotateDirection;
    public GameObject BackShareButton;
    public Text DebugText;
    public Image EditBImage;
    /// <summary>
    /// Index 0 is shown while the edit panel is closed, index 1 while it is open.
    /// </summary>
    public Sprite[] EditBSprites;
    public RectTransform editElementsRect;
    public RectTransform canvasRect;
    public RectTransform maskRect;
    public RectTransform maskChildRect;
    public RectTransform borderRect;
    public Image editImage;
    public bool isTest;
    public GameObject loadingText;
    public GameObject cancelB;
    public GameObject loadingScreen;

    /// <summary>
    /// Corner handles in the order top-left, top-right, bottom-left, bottom-right; DragPoint tells
    /// them apart by the object names "1" to "4".
    /// </summary>
    public RectTransform[] Points;
    public RectTransform[] Points2;
    public GameObject PointsGameObject;

    public Texture2D testTexture;
    /// <summary>
    /// Tint that dims the picture outside the crop mask while the edit panel is open.
    /// </summary>
    private readonly Color _colorBG = new Color(0.2313726f, 0.2313726f, 0.2313726f, 0.5019608f);
    private static Dictionary<string, int> cf;
    // Use this for initialization
    private void Start()
    {
        // Test mode replaces the photo with the inspector's testTexture.
        if (isTest)
        {
            selectedTexture = testTexture;
        }
        if (!IsShare)
        {
            // Photos larger than 800x600 are downscaled with their aspect kept before any editing.
            // For 1600x900 (wider than 4:3) the width wins, giving 800 by 800*900/1600 = 450; for
            // 1000x900 the height wins, giving 666 by 600. The multiply comes before the integer
            // divide so the result is not truncated to zero.
            if (selectedTexture.width > 800 || selectedTexture.height > 600)
            {
                if (selectedTexture.width * 3 > selectedTexture.height * 4)
                {
                    TextureScaler.scale(selectedTexture, 800, 800 * selectedTexture.height / selectedTexture.width, FilterMode.Trilinear);
                }
                else
                {
                    TextureScaler.scale(selectedTexture, 600 * selectedTexture.width / selectedTexture.height, 600, FilterMode.Trilinear);
                }
            }
        }


        editImage.sprite = Sprite.Create(selectedTexture, new Rect(0, 0, selectedTexture.width, selectedTexture.height), Vector2.one / .5f);
        // The full picture and the copy inside the mask share one sprite, so the mask shows
        // exactly the pixels beneath it.
        maskChildRect.GetComponent<Image>().sprite = editImage.sprite;
        _editTexture = editImage.sprite.texture;

        // The coefficient is texture pixels per canvas unit; dividing the native size by it fits
        // the picture inside the canvas minus the margin, and CutImage later multiplies by it to
        // get back to pixels.
        float scaleCoef = CalculateScaleCoef(_editTexture);

        editImage.SetNativeSize();
        editImage.rectTransform.sizeDelta = editImage.rectTransform.sizeDelta / scaleCoef;
        maskChildRect.GetComponent<Image>().SetNativeSize();
        maskChildRect.sizeDelta = maskChildRect.sizeDelta / scaleCoef;
        // Must follow the resize, because the half size is read from the final sizeDelta.
        DetectImageRect();
        // In share mode the mask opens immediately, while the panel's parent object is hidden.
        if (IsShare)
        {
            ActivateEditElements();
            editElementsRect.parent.gameObject.SetActive(false);
        }

        BackShareButton.SetActive(true);

        // The handles start on the picture's corners, so the first mask covers the whole picture.
        RectTransform tempRectPoint = editImage.GetComponent<RectTransform>();
        Points[0].localPosition = new Vector2(tempRectPoint.rect.xMin, tempRectPoint.rect.yMax);
        Points[1].localPosition = new Vector2(tempRectPoint.rect.xMax, tempRectPoint.rect.yMax);
        Points[2].localPosition = new Vector2(tempRectPoint.rect.xMin, tempRectPoint.rect.yMin);
        Points[3].localPosition = new Vector2(tempRectPoint.rect.xMax, tempRectPoint.rect.yMin);
        UpdateMask();
    }


    public void DetectImageRect()
    {
        _halfImageSize = editImage.rectTransform.sizeDelta / 2;
    }

    /// <summary>
    /// Toggles the edit panel with a 0.3 s vertical scale tween; active is 1 when the panel is
    /// about to open and doubles as the target Y scale. Opening activates the panel before the
    /// tween so it can be seen growing, while closing deactivates it only in OnComplete. The button
    /// sprite is set at once and again when the tween ends, because a closing panel stays active
    /// until then.
    /// </summary>
    public void ActivateEditElements()
    {
        if (!_isCropped)
        {
            // Before any crop the mask is shown and hidden together with the panel.
            maskRect.gameObject.SetActive(!maskRect.gameObject.activeInHierarchy);
        }
        int active = editElementsRect.gameObject.activeInHierarchy ? 0 : 1;
        if (active == 1)
        {
            editElementsRect.gameObject.SetActive(true);
            if (!_isCropped)
            {
                editImage.color = _colorBG;
            }
        }
        else
        {
            editImage.color = Color.white;
        }

        editElementsRect.DOScaleY(active, 0.3f).OnComplete(() =>
        {
            if (active == 0)
            {
                editElementsRect.gameObject.SetActive(false);
            }
            EditBImage.sprite = editElementsRect.gameObject.activeInHierarchy ? EditBSprites[1] : EditBSprites[0];
        });
        EditBImage.sprite = editElementsRect.gameObject.activeInHierarchy ? EditBSprites[1] : EditBSprites[0];
    }

    /// <summary>
    /// One finger drags the mask and two fingers pinch it; any other touch count does nothing.
    /// </summary>
    public void MoveOrScale(RectTransform myRect)
    {
        if (Input.touchCount == 1) MoveImage(myRect);
        else if (Input.touchCount == 2) ScaleImage(myRect);
    }
    /// <summary>
    /// Start rebuilds the sprite from selectedTexture, re-fits it and resets the handles and mask
    /// size; the lines after it restore the panel and mask state needed for a fresh crop.
    /// </summary>
    public void CancelAllChanges()
    {
        Start();
        _isCropped = false;
        editElementsRect.GetChild(0).gameObject.SetActive(false);
        editElementsRect.GetChild(3).gameObject.SetActive(true);
        // The mask and its picture copy are both recentred so the copy lines up with the picture
        // again.
        maskRect.localPosition = Vector3.zero;
        maskChildRect.localPosition = Vector3.zero;
        maskRect.gameObject.SetActive(true);
        editImage.color = _colorBG;
    }
    public void ChangeRotateDirection(int dir)
    {
        _rotateDirection = dir;
    }
    /// <summary>
    /// Rotates the shown picture by 90 degrees in _rotateDirection and re-fits it. The new size
    /// comes straight from the texture rect divided by the coefficient, and _editTexture becomes
    /// the rotated texture, so a later CutImage crops the rotated pixels.
    /// </summary>
    public void RotateImage(Image rotImage)
    {
        if (!cancelB.activeInHierarchy)
        {
            cancelB.SetActive(true);
        }
        loadingText.SetActive(true);
        Texture2D tex = RotateTexture(rotImage.sprite.texture, _rotateDirection);
        // The replaced picture is released; the opened photo stays for CancelAllChanges.
        if (rotImage.sprite.texture != selectedTexture) Destroy(rotImage.sprite.texture);

        rotImage.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), Vector2.one / 2);

        float scaleCoef = CalculateScaleCoef(tex);
        rotImage.rectTransform.sizeDelta = rotImage.sprite.textureRect.size / scaleCoef;

        // GetComponentsInChildren returns rotImage's own Image first and also includes inactive
        // children, so index 2 is a descendant that must show the rotated sprite too.
        rotImage.GetComponentsInChildren<Image>(true)[2].sprite = rotImage.sprite;

        RectTransform[] childrenRectTransforms = rotImage.GetComponentsInChildren<RectTransform>(true);

        // Index 0 of this list is rotImage's own RectTransform; [2] takes the picture's new size
        // and [1] is reset to a centred 400 by 400 square.
        childrenRectTransforms[2].sizeDelta = rotImage.rectTransform.sizeDelta;
        childrenRectTransforms[2].localPosition = Vector3.zero;
        childrenRectTransforms[1].sizeDelta = new Vector2(400, 400);
        childrenRectTransforms[1].localPosition = Vector3.zero;

        _halfImageSize = rotImage.rectTransform.sizeDelta / 2;

        _editTexture = tex;
        _editTexture.Apply();

        loadingText.SetActive(false);

        UpdateMask();
    }

    /// <summary>
    /// Returns the larger of the width and height ratios so the picture fits both ways. For a 1080
    /// by 1920 canvas outside share mode and an 800 by 450 texture: hCoef = 800 / 1030 ≈ 0.777 and
    /// vCoef = 450 / 1870 ≈ 0.241, so 0.777 is used and the picture shows as about 1030 by 579. A
    /// texture smaller than the canvas gives a value below 1 and is enlarged.
    /// </summary>
    private float CalculateScaleCoef(Texture2D tex)
    {
        float hCoef = tex.width / (canvasRect.sizeDelta.x - (IsShare ? 150 : 50));
        float vCoef = tex.height / (canvasRect.sizeDelta.y - (IsShare ? 150 : 50));
        return hCoef >= vCoef ? hCoef : vCoef;
    }


    /// <summary>
    /// Crops the picture to the mask. It converts the mask's size and its offset from the picture's
    /// lower-left corner from canvas units into texture pixels, copies that block into a new
    /// texture and shows it in place of the picture.
    /// </summary>
    public void CutImage()
    {
        if (!cancelB.activeInHierarchy)
        {
            cancelB.SetActive(true);
        }

        float coef = CalculateScaleCoef(_editTexture);
        int maskWidth = Mathf.FloorToInt(Mathf.FloorToInt(maskRect.sizeDelta.x) * coef);
        int maskHeight = Mathf.FloorToInt(Mathf.FloorToInt(maskRect.sizeDelta.y) * coef);
        // Example with coef 0.5, half picture size 400 by 300 and a 400 by 400 mask at local (50,
        // -20): maskWidth = 200, xPos = (400 - 200 + 50) * 0.5 = 125, yPos = (300 - 200 - 20) *
        // 0.5 = 40, measured from the texture's bottom-left as GetPixels expects.
        int xPos = Mathf.FloorToInt((Mathf.CeilToInt(_halfImageSize.x) - Mathf.FloorToInt(maskRect.sizeDelta.x / 2) + Mathf.CeilToInt(maskRect.localPosition.x)) * coef);
        int yPos = Mathf.FloorToInt((Mathf.CeilToInt(_halfImageSize.y) - Mathf.FloorToInt(maskRect.sizeDelta.y / 2) + Mathf.CeilToInt(maskRect.localPosition.y)) * coef);

        // A start below 0 is clamped to 0, and width and height are cut so the region read never
        // runs past the texture's right or top edge.
        int width = Mathf.Clamp(maskWidth, 0, _editTexture.width - Mathf.Clamp(xPos, 0, int.MaxValue));
        int height = Mathf.Clamp(maskHeight, 0, _editTexture.height - Mathf.Clamp(yPos, 0, int.MaxValue));

        Color[] pix = _editTexture.GetPixels(Mathf.Clamp(xPos, 0, int.MaxValue), Mathf.Clamp(yPos, 0, int.MaxValue), width, height);
        Texture2D cTex = new Texture2D(width, height);

        cTex.SetPixels(0, 0, width, height, pix);
        cTex.Apply();

        editImage.sprite = Sprite.Create(cTex, new Rect(0, 0, cTex.width, cTex.height), Vector2.one / .5f);
        // After a crop the mask is hidden and the picture is no longer dimmed, so the whole new
        // picture shows at full colour.
        editElementsRect.GetComponentsInChildren<Image>(true)[3].gameObject.SetActive(false);

        editImage.color = Color.white;

        editImage.SetNativeSize();
        editImage.rectTransform.sizeDelta = editImage.rectTransform.sizeDelta / CalculateScaleCoef(editImage.sprite.texture);
        maskRect.gameObject.SetActive(false);
        _isCropped = true;
    }

    /// <summary>
    /// Pinch-resizes the mask by comparing the distance between two touches in this frame and the
    /// previous one.
    /// </summary>
    private void ScaleImage(RectTransform scaleObjRect)
    {
        Touch firstTouch = Input.GetTouch(0);
        Touch secondTouch = Input.GetTouch(1);
        // Find the position in the previous frame of each touch.
        Vector2 prevTouchPos0 = firstTouch.position - firstTouch.deltaPosition;
        Vector2 prevTouchPos1 = secondTouch.position - secondTouch.deltaPosition;

        // Find the magnitude of the vector (the distance) between the touches in each frame.
        float prevTouchDeltaMag = (prevTouchPos0 - prevTouchPos1).magnitude;
        float touchDeltaMag = (firstTouch.position - secondTouch.position).magnitude;

        // Find the difference in the distances between each frame.
        float deltaMagnitudeDiff = prevTouchDeltaMag - touchDeltaMag;

        float hMax = _halfImageSize.x - Mathf.Abs(scaleObjRect.localPosition.x);
        float vMax = _halfImageSize.y - Mathf.Abs(scaleObjRect.localPosition.y);

        // Twice the smaller distance from the mask centre to a picture edge. With half size 400 by
        // 300 and the mask at (100, 50): hMax = 300 and vMax = 250, so finalMax = 500 and each
        // side is kept between 300 and 500.
        float finalMax = hMax > vMax ? vMax * 2 : hMax * 2;

        scaleObjRect.sizeDelta -= new Vector2(deltaMagnitudeDiff, deltaMagnitudeDiff) * 1.5f;
        scaleObjRect.sizeDelta = new Vector2(Mathf.Clamp(scaleObjRect.sizeDelta.x, 300, finalMax), Mathf.Clamp(scaleObjRect.sizeDelta.y, 300, finalMax));
    }

    /// <summary>
    /// Drags the mask toward the touch point, clamped so the mask stays inside the picture.
    /// </summary>
    private void MoveImage(RectTransform moverRect)
    {
        // The touch is turned into world space and divided by the canvas scale to get canvas
        // units.
        Vector3 newPos = Camera.main.ScreenToWorldPoint(Input.GetTouch(0).position) / canvasRect.localScale.x;
        Vector2 sizeHalf = moverRect.sizeDelta / 2;
        float left = -_halfImageSize.x + sizeHalf.x;
        float right = _halfImageSize.x - sizeHalf.x;
        float bottom = -_halfImageSize.y + sizeHalf.y;
        float top = _halfImageSize.y - sizeHalf.y;

        Vector2 clampPos = new Vector2(Mathf.Clamp(newPos.x, left, right), Mathf.Clamp(newPos.y, bottom, top));

        // Each call moves a fifth of the way to the target, which smooths the drag over several
        // frames.
        moverRect.localPosition = Vector2.Lerp(moverRect.localPosition, clampPos, .2f);
        // The picture copy inside the mask moves the opposite way, so it stays lined up with the
        // picture beneath while the mask slides.
        moverRect.GetChild(0).localPosition = Vector2.Lerp(moverRect.GetChild(0).localPosition, -clampPos, .2f);

    }

    /// <summary>
    /// The new texture has width and height swapped, keeps the source format and has no mipmaps;
    /// only mip level 0 is read.
    /// </summary>
    private Texture2D RotateTexture(Texture2D image, int direction)
    {
        Texture2D rotImage = new Texture2D(image.height, image.width, image.format, false);
        Color32[] pix = image.GetPixels32(0);
        pix = RotateTextureGrid(pix, image.width, image.height, direction);
        rotImage.SetPixels32(pix);

        rotImage.Apply();
        return rotImage;
    }
    /// <summary>
    /// Remaps a row-major pixel array, indexed x + y * width from the bottom-left, into an array
    /// whose width is texHeight. For a 3 by 2 image with direction 1, source (0,0) goes to index 0
    /// + 2 * 2 = 4, which is the top-left of the 2 by 3 result, and (2,0) goes to index 0, so the
    /// left edge becomes the top: a clockwise turn. The other branch sends (0,0) to index 1, the
    /// bottom-right, turning counterclockwise.
    /// </summary>
    Color32[] RotateTextureGrid(Color32[] pixels, int texWidth, int texHeight, int direction)
    {
        Color32[] return_pixels = new Color32[texWidth * texHeight];

        if (direction == 1)
        {
            for (int y = 0; y < texHeight; y++)
            {
                for (int x = 0; x < texWidth; x++)
                {
                    return_pixels[y + (texWidth - 1 - x) * texHeight] = pixels[x + y * texWidth];
                }
            }
        }
        else
        {
            for (int y = 0; y < texHeight; y++)
            {
                for (int x = 0; x < texWidth; x++)
                {
                    return_pixels[texHeight - 1 - y + x * texHeight] = pixels[x + y * texWidth];
                }
            }
        }
        return return_pixels;
    }

    /// <summary>
    /// Scales the narrower photo so both have the same height, then places them side by side. For a
    /// 400 by 600 first photo and a 500 by 300 second one, t = 2 and the first is resized to 200 by
    /// 300, giving a 700 by 300 result with the second drawn from x = 200. With equal widths the
    /// second photo is scaled.
    /// </summary>
    public Texture2D MergeTwoPhoto(Texture2D firstObj, Texture2D secondObj)
    {
        float t = (float)firstObj.height / secondObj.height;
        if (firstObj.width < secondObj.width)
        {
            firstObj = ResizeTexture.ResizeSourceTexture(firstObj, ImageFilterMode.Average, Mathf.Floor(firstObj.width / t), Mathf.Floor(firstObj.height / t));
        }
        else
        {
            secondObj = ResizeTexture.ResizeSourceTexture(secondObj, ImageFilterMode.Average, Mathf.Floor(secondObj.width * t), Mathf.Floor(secondObj.height * t));
        }

        int newHeight = (firstObj.height >= secondObj.height) ? firstObj.height : secondObj.height;
        int newWidth = (firstObj.width >= secondObj.width) ? firstObj.width : secondObj.width;
        // newWidth + xPos is the larger width plus the smaller one, i.e. the sum of both widths.
        int xPos = (firstObj.width >= secondObj.width) ? secondObj.width : firstObj.width;

        Texture2D newTexture = new Texture2D(newWidth + xPos, newHeight);

        newTexture.SetPixels(0, 0, firstObj.width, firstObj.height, firstObj.GetPixels());
        newTexture.SetPixels(firstObj.width, 0, secondObj.width, secondObj.height, secondObj.GetPixels());

        newTexture.Apply();

        return newTexture;
    }

    /// <summary>
    /// Finishes editing. A single photo outside share mode goes to the swap scene uncropped; in the
    /// other cases the picture is cropped first and then either stored as one of two photos or
    /// shared.
    /// </summary>
    public void EndEdit()
    {
        Control.PlayClick();
        if (!MenuControl.isTwoImages && !IsShare)
        {
            SwapFaces.editedTexture = editImage.sprite.texture;
            StartCoroutine(LoadingScreen(SceneManager.LoadSceneAsync("2DFaceSwapper")));
        }
        else
        {

            Texture2D tempTexRef = null;
            if (!IsShare)
            {
                CutImage();
                // The first of two photos is stored and CurrentIndex advances to 1, so the next
                // edit takes the second branch and merges both.
                if (PhotoSelector.CurrentIndex == 0)
                {
                    firstTexture = tempTexRef = editImage.sprite.texture;
                    SwapFaces.editedTexture = editImage.sprite.texture;
                    PhotoSelector.FirstPrice = PhotoSelector.isWebPhoto ? Constants.LOLS_FOR_WEB_PHOTO : Constants.LOLS_FOR_PHOTO_SELECT;
                    PhotoSelector.CurrentIndex = 1;
                    PhotoSelector.isTwoPhoto = true;
                    StartCoroutine(LoadingScreen(SceneManager.LoadSceneAsync("2DFaceSwapper")));
                }
                else
                {
                    secondTexture = tempTexRef = editImage.sprite.texture;
                    SwapFaces.editedTexture = MergeTwoPhoto(firstTexture, secondTexture);
                    PhotoSelector.SecondPrice = PhotoSelector.isWebPhoto ? Constants.LOLS_FOR_WEB_PHOTO : Constants.LOLS_FOR_PHOTO_SELECT;
                    PhotoSelector.CurrentIndex = 1;
                    PhotoSelector.IsReplacePhoto = true;
                    PhotoSelector.isTwoPhoto = true;

                    StartCoroutine(LoadingScreen(SceneManager.LoadSceneAsync("2DFaceSwapper")));
                }

                // Shifts cached history files up one slot, oldimg5 to oldimg6 down to oldimg0 to
                // oldimg1, deleting any file in the target slot. Working downward means each
                // target has already been moved on, so only the old oldimg6 is lost.
                for (int i = 5; i >= 0; i--)
                {
                    string firstName = String.Format(Application.temporaryCachePath + "/oldimg{0}.png", i);
                    string lastName = String.Format(Application.temporaryCachePath + "/oldimg{0}.png", i + 1);
                    {
                        if (File.Exists(firstName))
                        {
                            if (File.Exists(lastName)) File.Delete(lastName);
                            File.Move(firstName, lastName);
                        }
                    }
                }

                SwapFaces.firstTimeAdd = true;
                // The new picture is passed to the loader with index 0, the slot freed by the
                // shift above.
                ImageLoader.Instance.SaveTexture(tempTexRef, 0);
                PhotoSelector.isWebPhoto = false;
            }

            // In share mode the crop is sent to the target chosen by shareName; the checks are
            // independent, so an unknown name shares nothing but still returns through
            // BackFromShare.
            if (IsShare)
            {
                loadingScreen.SetActive(true);

                CutImage();
                Texture2D tempShareTex = editImage.sprite.texture;
                if (shareName == "btn_facebook")
                {
                    AndroidSocialGate.StartShareIntent("Hello Share Intent", "This is my text to share", tempShareTex, "facebook.katana");
                }
                if (shareName == "btn_twitter")
                {
                    AndroidSocialGate.StartShareIntent("Hello Share Intent", "This is my text to share", tempShareTex, "twi");
                }
                if (shareName == "btn_instagram")
                {
                    AndroidSocialGate.StartShareIntent("Hello Share Intent", "This is my text to share", tempShareTex, "insta");
                }
                if (shareName == "btn_email")
                {
                    AndroidSocialGate.SendMail("Hello Share Intent", "This is my text to share", string.Empty, string.Empty, tempShareTex);
                }
                if (shareName == "btn_save")
                {
                    ShareSave(tempShareTex);
                }
                if (shareName == "btn_more")
                {

                    AndroidSocialGate.StartShareIntent("Hello Share Intent", "This is my text to share", tempShareTex, string.Empty);
                }
                PhotoSelector.IsSavePopup = true;
                BackFromShare();
            }
        }
    }

    /// <summary>
    /// Resets shared state and reloads the swap scene. NeedImageLoader and needShowResult are read
    /// from IsShare before it is cleared, so this order must stay.
    /// </summary>
    public void BackFromShare()
    {
        SwapFaces.firstTimeAdd = true;
        MenuControl.isTwoImages = false;
        secondTexture = null;
        // In share mode selectedTexture is the swapped picture: the swap scene shows it again.
        if (!IsShare)
            selectedTexture = null;
        PhotoSelector.NeedImageLoader = !IsShare;
        if (IsShare)
        {
            PhotoSelector.needShowResult = true;
        }
        IsShare = false;
        PhotoSelector.isWebPhoto = PhotoSelector.isTwoWebPhoto = false;
        StartCoroutine(LoadingScreen(SceneManager.LoadSceneAsync("2DFaceSwapper")));
    }

    /// <summary>
    /// Writes the picture as a quality-85 JPEG to external storage, named from day of year, hour,
    /// minute and second (day 45 at 9:05:07 gives crazyface_45_9_5_7.jpg); two saves in the same
    /// second share a name and the second write replaces the first.
    /// </summary>
    private void ShareSave(Texture2D otex)
    {
        DateTime date = DateTime.Now;
        string ScreenShotName = VideoEncoder.GetExternalStorage() + "/crazyface_" + date.DayOfYear + "_" + date.Hour + "_" + date.Minute + "_" + date.Second + ".jpg";
        File.WriteAllBytes(ScreenShotName, otex.EncodeToJPG(85));
        VideoEncoder.UpdateGallery(ScreenShotName);
        ProgressMonitor.inshare = false;
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Shows the loading overlay and waits one frame at a time until the scene load finishes, then
    /// hides it.
    /// </summary>
    IEnumerator LoadingScreen(AsyncOperation async)
    {
        loadingScreen.SetActive(true);
        while (!async.isDone)
        {
            yield return 0;
        }
        loadingScreen.SetActive(false);
    }
    
    /// <summary>
    /// Clears the photo statics and every PhotoSelector flag before going back, so the next visit
    /// starts with no photos chosen.
    /// </summary>
    public void BackToMenu()
    {
        firstTexture = null;
        secondTexture = null;
        selectedTexture = null;
        MenuControl.isTwoImages = false;
        // Keeps the last swapped picture if the swap scene has one, so it is not lost on
        // returning.
        SwapFaces.editedTexture = (SwapFaces.Instance != null && SwapFaces.Instance._swappedSprite != null) ? SwapFaces.Instance._swappedSprite.texture : SwapFaces.editedTexture;
        PhotoSelector.clickMenuButton = true;
        PhotoSelector.photos1 = null;
        PhotoSelector.photos2 = null;
        PhotoSelector.CurrentIndex = 0;
        PhotoSelector.isTwoPhoto = false;
        PhotoSelector.IsReplacePhoto = false;
        PhotoSelector.isWebPhoto = false;
        PhotoSelector.isTwoWebPhoto = false;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
         PhotoSelector.NeedImageLoader =true;
        StartCoroutine(LoadingScreen(SceneManager.LoadSceneAsync("2DFaceSwapper")));
    }


    /// <summary>
    /// Each frame the border follows the mask's position and size, and the corner handles show only
    /// while the border does.
    /// </summary>
    protected void Update()
    {
        borderRect.gameObject.SetActive(maskRect.gameObject.activeInHierarchy);
        PointsGameObject.SetActive(borderRect.gameObject.activeInHierarchy);
        if (borderRect.gameObject.activeInHierarchy)
        {
            borderRect.position = maskRect.position;
            borderRect.sizeDelta = maskRect.sizeDelta;
        }
    }

    /// <summary>
    /// Moves the dragged corner handle to the touch, clamped to the picture's rect, then aligns the
    /// two neighbouring corners so the four stay a rectangle before resizing the mask.
    /// </summary>
    public void DragPoint(RectTransform moverRect)
    {
        Vector3 newPos = Camera.main.ScreenToWorldPoint(Input.GetTouch(0).position) / canvasRect.localScale.x;
        Vector2 sizeHalf = moverRect.sizeDelta / 2;
        float left = -_halfImageSize.x + sizeHalf.x;
        float right = _halfImageSize.x - sizeHalf.x;
        float bottom = -_halfImageSize.y + sizeHalf.y;
        float top = _halfImageSize.y - sizeHalf.y;

        Vector2 clampPos = new Vector2(Mathf.Clamp(newPos.x, left, right), Mathf.Clamp(newPos.y, bottom, top));

        RectTransformUtility.WorldToScreenPoint(Camera.current, Points[3].localPosition);

        Rect rect = editImage.GetComponent<RectTransform>().rect;
        Vector2 cPos = new Vector2(Mathf.Clamp(newPos.x, rect.xMin, rect.xMax), Mathf.Clamp(newPos.y, rect.yMin, rect.yMax));

        moverRect.localPosition = cPos;

        DebugText.text = Points[0].localPosition.ToString() + "\n" + RectTransformUtility.WorldToScreenPoint(Camera.current, Points[0].localPosition);


        // Each dragged corner shares its y with the handle beside it and its x with the handle
        // above or below it: dragging "1" (top-left) sets the top-right's y and the bottom-left's
        // x, and so on for the others.
        switch (moverRect.gameObject.name)
        {
            case "1":
                Points[1].position = new Vector3(Points[1].position.x, Points[0].position.y);
                Points[2].position = new Vector3(Points[0].position.x, Points[2].position.y);
                break;
            case "2":
                Points[0].position = new Vector3(Points[0].position.x, Points[1].position.y);
                Points[3].position = new Vector3(Points[1].position.x, Points[3].position.y);
                break;
            case "3":
                Points[0].position = new Vector3(Points[2].position.x, Points[0].position.y);
                Points[3].position = new Vector3(Points[3].position.x, Points[2].position.y);
                break;
            case "4":
                Points[1].position = new Vector3(Points[3].position.x, Points[1].position.y);
                Points[2].position = new Vector3(Points[2].position.x, Points[3].position.y);
                break;

        }

        UpdateMask();
    }
    /// <summary>
    /// Rebuilds the mask from the handles: width is top-right x minus top-left x, height is
    /// top-left y minus bottom-left y.
    /// </summary>
    void UpdateMask()
    {
        Vector2 p1 = Points[0].localPosition;
        Vector2 p2 = Points[1].localPosition;
        Vector2 p3 = Points[2].localPosition;
        Vector2 p4 = Points[3].localPosition;

        float hSize = p2.x - p1.x;
        float vSize = p1.y - p3.y;

        maskRect.SetSize(new Vector2(hSize, vSize));

        maskRect.SetLeftTopPosition(p1);
        maskRect.SetRightTopPosition(p2);
        maskRect.SetLeftBottomPosition(p3);
        maskRect.SetRightBottomPosition(p4);

        // Pins the mask's picture copy to the mask's parent, so moving or resizing the mask moves
        // the window, not the picture seen through it.
        maskRect.transform.GetChild(0).position = maskRect.transform.parent.position;
    }
}
