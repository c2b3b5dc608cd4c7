/*
 * Crops and rotates a photo, and joins two photos in two-photo mode, before handing the result to
 * the face-swapping scene. Start builds a sprite from the static selectedTexture and sizes it with
 * CalculateScaleCoef to fit the canvas. It also records half the displayed size in _halfImageSize,
 * which bounds every drag, pinch and crop. The user moves and pinches a mask frame over a dimmed
 * copy. CutImage copies the framed pixels into a new texture, and RotateImage turns the picture a
 * quarter turn. EndEdit stores the result in SwapFaces.editedTexture and loads the scene behind a
 * loading overlay.
 */
using DG.Tweening;
using MyExtensions;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class EditToolForShare : MonoBehaviour
{
	/// <summary>
	/// These are static so the chosen photos survive scene loads; Start reads selectedTexture, so
	/// it must be set before this scene starts unless isTest supplies testTexture.
	/// </summary>
	public static Texture2D firstTexture;

	public static Texture2D secondTexture;

	public static Texture2D selectedTexture;

	/// <summary>
	/// The texture CutImage reads pixels from; Start and RotateImage replace it.
	/// </summary>
	private Texture2D _editTexture;

	/// <summary>
	/// Half the displayed picture size in canvas units; MoveImage, ScaleImage, DragPoint and
	/// CutImage all measure against it, so it must be refreshed whenever the picture's size
	/// changes.
	/// </summary>
	private Vector2 _halfImageSize;

	/// <summary>
	/// Set by CutImage and cleared by CancelAllChanges; while set, ActivateEditElements neither
	/// toggles the mask nor dims the picture.
	/// </summary>
	private bool _isCropped;

	/// <summary>
	/// Passed to RotateTextureGrid, where 1 picks one turning direction and any other value picks
	/// the other.
	/// </summary>
	private int _rotateDirection;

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

	private Color _colorBG = new Color(0.23137255f, 0.23137255f, 0.23137255f, 0.5019608f);

	public RectTransform[] Points;

	public Texture2D testTexture;

	public RectTransform[] Points2;

	private void Start()
	{
		if (isTest)
		{
			selectedTexture = testTexture;
		}
		editImage.sprite = Sprite.Create(selectedTexture, new Rect(0f, 0f, selectedTexture.width, selectedTexture.height), Vector2.one / 0.5f);
		maskChildRect.GetComponent<Image>().sprite = editImage.sprite;
		_editTexture = editImage.sprite.texture;
		float scaleCoef = CalculateScaleCoef(_editTexture);
		editImage.SetNativeSize();
		editImage.rectTransform.sizeDelta /= scaleCoef;
		// The mask's child gets the same sprite and the same fitted size so that it lines up with
		// the picture beneath it.
		maskChildRect.GetComponent<Image>().SetNativeSize();
		maskChildRect.sizeDelta /= scaleCoef;
		// This must follow the resizing above, since it reads the final sizeDelta.
		DetectImageRect();
	}

	public void DetectImageRect()
	{
		_halfImageSize = editImage.rectTransform.sizeDelta / 2f;
	}

	public void ActivateEditElements()
	{
		if (!_isCropped)
		{
			maskRect.gameObject.SetActive(!maskRect.gameObject.activeInHierarchy);
		}
		// 1 means the panel is hidden and about to open; the same value serves as the target Y
		// scale of the tween.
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
		// The panel is deactivated only after the closing tween ends, so it visibly shrinks first.
		editElementsRect.DOScaleY(active, 0.3f).OnComplete(delegate
		{
			if (active == 0)
			{
				editElementsRect.gameObject.SetActive(false);
			}
		});
	}

	/// <summary>
	/// One finger drags the rect and two fingers pinch-resize it; any other touch count does
	/// nothing.
	/// </summary>
	public void MoveOrScale(RectTransform myRect)
	{
		if (Input.touchCount == 1)
		{
			MoveImage(myRect);
		}
		else if (Input.touchCount == 2)
		{
			ScaleImage(myRect);
		}
	}

	public void CancelAllChanges()
	{
		// Rerunning Start rebuilds the sprite from the unchanged selectedTexture, which undoes
		// crops and rotations and refreshes _halfImageSize.
		Start();
		_isCropped = false;
		editElementsRect.GetChild(0).gameObject.SetActive(false);
		editElementsRect.GetChild(3).gameObject.SetActive(true);
		maskRect.localPosition = Vector3.zero;
		maskChildRect.localPosition = Vector3.zero;
		maskRect.gameObject.SetActive(true);
		editImage.color = _colorBG;
	}

	public void ChangeRotateDirection(int dir)
	{
		_rotateDirection = dir;
	}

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
		rotImage.sprite = Sprite.Create(tex, new Rect(0f, 0f, tex.width, tex.height), Vector2.one / 2f);
		float scaleCoef = CalculateScaleCoef(tex);
		rotImage.rectTransform.sizeDelta = rotImage.sprite.textureRect.size / scaleCoef;
		// GetComponentsInChildren puts rotImage's own component at index 0, so indices 1 and 2 are
		// descendants in hierarchy order; these lines depend on that child layout.
		rotImage.GetComponentsInChildren<Image>(true)[2].sprite = rotImage.sprite;
		RectTransform[] childrenRectTransforms = rotImage.GetComponentsInChildren<RectTransform>(true);
		childrenRectTransforms[2].sizeDelta = rotImage.rectTransform.sizeDelta;
		childrenRectTransforms[2].localPosition = Vector3.zero;
		// The first descendant is reset to a 400x400 frame at the centre.
		childrenRectTransforms[1].sizeDelta = new Vector2(400f, 400f);
		childrenRectTransforms[1].localPosition = Vector3.zero;
		// Keeps the drag and crop bounds in step with the rotated picture, whose width and height
		// have swapped.
		_halfImageSize = rotImage.rectTransform.sizeDelta / 2f;
		_editTexture = tex;
		_editTexture.Apply();
		loadingText.SetActive(false);
	}

	/// <summary>
	/// Returns the larger texture-to-canvas ratio, so dividing the native size by it fits the whole
	/// picture inside the canvas. For example, a 2000x1000 texture on a 1000x1600 canvas gives
	/// ratios 2 and 0.625, so the coefficient is 2 and the picture shows as 1000x500.
	/// </summary>
	private float CalculateScaleCoef(Texture2D tex)
	{
		float hCoef = tex.width / canvasRect.sizeDelta.x;
		float vCoef = tex.height / canvasRect.sizeDelta.y;
		return hCoef >= vCoef ? hCoef : vCoef;
	}

	public void CutImage()
	{
		if (!cancelB.activeInHierarchy)
		{
			cancelB.SetActive(true);
		}
		float coef = CalculateScaleCoef(_editTexture);
		// The mask size in canvas units times coef gives the crop size in texture pixels.
		int maskWidth = Mathf.FloorToInt(Mathf.FloorToInt(maskRect.sizeDelta.x) * coef);
		int maskHeight = Mathf.FloorToInt(Mathf.FloorToInt(maskRect.sizeDelta.y) * coef);
		// This is the mask's left edge measured from the picture's left edge, in pixels. Take a
		// picture shown 500 wide (half 250), a 300-wide mask at local x 20, and coef 2: (250 - 150
		// + 20) * 2 = 240, and the crop is 600 pixels wide.
		int x = Mathf.FloorToInt((Mathf.CeilToInt(_halfImageSize.x) - Mathf.FloorToInt(maskRect.sizeDelta.x / 2f) + Mathf.CeilToInt(maskRect.localPosition.x)) * coef);
		int y = Mathf.FloorToInt((Mathf.CeilToInt(_halfImageSize.y) - Mathf.FloorToInt(maskRect.sizeDelta.y / 2f) + Mathf.CeilToInt(maskRect.localPosition.y)) * coef);
		Color[] pixels = _editTexture.GetPixels(x, y, maskWidth, maskHeight);
		Texture2D cTex = new Texture2D(maskWidth, maskHeight);
		cTex.SetPixels(0, 0, maskWidth, maskHeight, pixels);
		cTex.Apply();
		editImage.sprite = Sprite.Create(cTex, new Rect(0f, 0f, cTex.width, cTex.height), Vector2.one / 0.5f);
		editElementsRect.GetComponentsInChildren<Image>(true)[3].gameObject.SetActive(false);
		editImage.color = Color.white;
		editImage.SetNativeSize();
		// The cropped texture is fitted to the canvas the same way Start fits the original.
		editImage.rectTransform.sizeDelta /= CalculateScaleCoef(editImage.sprite.texture);
		maskRect.gameObject.SetActive(false);
		_isCropped = true;
	}

	private void ScaleImage(RectTransform scaleObjRect)
	{
		Touch firstTouch = Input.GetTouch(0);
		Touch secondTouch = Input.GetTouch(1);
		// Subtracting this frame's movement gives each finger's previous position, so the change
		// in distance between the fingers is known.
		Vector2 prevTouchPos0 = firstTouch.position - firstTouch.deltaPosition;
		Vector2 prevTouchPos1 = secondTouch.position - secondTouch.deltaPosition;
		float prevTouchDeltaMag = (prevTouchPos0 - prevTouchPos1).magnitude;
		float touchDeltaMag = (firstTouch.position - secondTouch.position).magnitude;
		// This is positive when the fingers close, which shrinks the rect; each pixel of change
		// alters both sides by 1.5.
		float deltaMagnitudeDiff = prevTouchDeltaMag - touchDeltaMag;
		float hMax = _halfImageSize.x - Mathf.Abs(scaleObjRect.localPosition.x);
		float vMax = _halfImageSize.y - Mathf.Abs(scaleObjRect.localPosition.y);
		// Twice the smaller room from the rect's centre to the picture edge, so the square stays
		// inside the picture. For example, a half size of 400x300 with the rect at local (100, 50)
		// leaves 300 and 250, which allows at most 500.
		float finalMax = hMax > vMax ? vMax * 2f : hMax * 2f;
		scaleObjRect.sizeDelta -= new Vector2(deltaMagnitudeDiff, deltaMagnitudeDiff) * 1.5f;
		scaleObjRect.sizeDelta = new Vector2(Mathf.Clamp(scaleObjRect.sizeDelta.x, 300f, finalMax), Mathf.Clamp(scaleObjRect.sizeDelta.y, 300f, finalMax));
	}

	private void MoveImage(RectTransform moverRect)
	{
		// Dividing by the canvas scale turns the world point into canvas units, the space
		// _halfImageSize uses.
		Vector3 newPos = Camera.main.ScreenToWorldPoint(Input.GetTouch(0).position) / canvasRect.localScale.x;
		Vector2 sizeHalf = moverRect.sizeDelta / 2f;
		float left = -_halfImageSize.x + sizeHalf.x;
		float right = _halfImageSize.x - sizeHalf.x;
		float bottom = -_halfImageSize.y + sizeHalf.y;
		float top = _halfImageSize.y - sizeHalf.y;
		// Clamping the centre by half the rect's size keeps the whole rect inside the picture.
		Vector2 clampPos = new Vector2(Mathf.Clamp(newPos.x, left, right), Mathf.Clamp(newPos.y, bottom, top));
		// Moving 20% of the way on each call smooths the drag over several frames.
		moverRect.localPosition = Vector2.Lerp(moverRect.localPosition, clampPos, 0.2f);
		// The first child moves by the opposite amount, so its content keeps its place in canvas
		// space while the frame slides over it.
		moverRect.GetChild(0).localPosition = Vector2.Lerp(moverRect.GetChild(0).localPosition, -clampPos, 0.2f);
	}

	private Texture2D RotateTexture(Texture2D image, int direction)
	{
		// The result swaps width and height and has no mipmaps.
		Texture2D rotImage = new Texture2D(image.height, image.width, image.format, false);
		Color32[] pix = image.GetPixels32();
		pix = RotateTextureGrid(pix, image.width, image.height, direction);
		rotImage.SetPixels32(pix);
		rotImage.Apply();
		return rotImage;
	}

	/// <summary>
	/// Pixels are stored row by row from the bottom, texWidth to a row, and the result is texHeight
	/// wide. With direction 1, pixel (x, y) lands at column y, row texWidth-1-x; otherwise it lands
	/// at column texHeight-1-y, row x. For a 4x2 image, direction 1 sends (0, 0) to index 0 + 3*2 =
	/// 6.
	/// </summary>
	private Color32[] RotateTextureGrid(Color32[] pixels, int texWidth, int texHeight, int direction)
	{
		Color32[] rotated = new Color32[texWidth * texHeight];
		if (direction == 1)
		{
			for (int y = 0; y < texHeight; y++)
			{
				for (int x = 0; x < texWidth; x++)
				{
					rotated[y + (texWidth - 1 - x) * texHeight] = pixels[x + y * texWidth];
				}
			}
		}
		else
		{
			for (int y = 0; y < texHeight; y++)
			{
				for (int x = 0; x < texWidth; x++)
				{
					rotated[texHeight - 1 - y + x * texHeight] = pixels[x + y * texWidth];
				}
			}
		}
		return rotated;
	}

	public Texture2D MergeTwoPhoto(Texture2D firstObj, Texture2D secondObj)
	{
		// The narrower photo is rescaled so both share a height. For example, with first at
		// 400x800 and second at 600x400, t is 2 and first becomes 200x400, giving a result of
		// 800x400 with the second photo starting at x 200.
		float t = (float)firstObj.height / secondObj.height;
		if (firstObj.width < secondObj.width)
		{
			firstObj = ResizeTexture.ResizeSourceTexture(firstObj, ImageFilterMode.Average, Mathf.Floor(firstObj.width / t), Mathf.Floor(firstObj.height / t));
		}
		else
		{
			secondObj = ResizeTexture.ResizeSourceTexture(secondObj, ImageFilterMode.Average, Mathf.Floor(secondObj.width * t), Mathf.Floor(secondObj.height * t));
		}
		// The output width is the larger width plus the smaller one, which is the sum of both
		// widths.
		int newWidth = (firstObj.width >= secondObj.width) ? firstObj.width : secondObj.width;
		int newHeight = (firstObj.height >= secondObj.height) ? firstObj.height : secondObj.height;
		int xPos = (firstObj.width >= secondObj.width) ? secondObj.width : firstObj.width;
		Texture2D newTexture = new Texture2D(newWidth + xPos, newHeight);
		newTexture.SetPixels(0, 0, firstObj.width, firstObj.height, firstObj.GetPixels());
		// The second photo is placed to the right of the first, both starting at the bottom row.
		newTexture.SetPixels(firstObj.width, 0, secondObj.width, secondObj.height, secondObj.GetPixels());
		newTexture.Apply();
		return newTexture;
	}

	public void EndEdit()
	{
		Control.PlayClick();
		// In single-photo mode the edited texture goes straight on to the scene.
		if (!MenuControl.isTwoImages)
		{
			SwapFaces.editedTexture = editImage.sprite.texture;
			StartCoroutine(LoadingScreen(SceneManager.LoadSceneAsync("2DFaceSwapper")));
		}
		else
		{
			Texture2D tempTexRef = null;
			// The first of two photos is kept in firstTexture while the scene reloads for the
			// second choice; the second is then merged with it.
			if (0 == PhotoSelector.CurrentIndex)
			{
				firstTexture = tempTexRef = editImage.sprite.texture;
				SwapFaces.editedTexture = editImage.sprite.texture;
				PhotoSelector.FirstPrice = PhotoSelector.isWebPhoto ? Constants.LOLS_FOR_WEB_PHOTO : Constants.LOLS_FOR_PHOTO_SELECT;
				PhotoSelector.CurrentIndex = 1;
				StartCoroutine(LoadingScreen(SceneManager.LoadSceneAsync("2DFaceSwapper")));
			}
			else
			{
				secondTexture = tempTexRef = editImage.sprite.texture;
				SwapFaces.editedTexture = MergeTwoPhoto(firstTexture, secondTexture);
				PhotoSelector.SecondPrice = PhotoSelector.isWebPhoto ? Constants.LOLS_FOR_WEB_PHOTO : Constants.LOLS_FOR_PHOTO_SELECT;
				PhotoSelector.CurrentIndex = 1;
				PhotoSelector.isTwoPhoto = true;
				StartCoroutine(LoadingScreen(SceneManager.LoadSceneAsync("2DFaceSwapper")));
			}
			// Shifts the cached oldimg0 to oldimg5 up by one slot, highest first, so no file is
			// moved onto one that has not yet moved. oldimg5 replaces any oldimg6, then oldimg4
			// becomes oldimg5, and so on, which frees slot 0.
			for (int i = 5; i >= 0; i--)
			{
				string firstName = string.Format(Application.temporaryCachePath + "/oldimg{0}.png", i);
				string lastName = $"{Application.temporaryCachePath}/oldimg{i + 1}.png";
				if (System.IO.File.Exists(firstName))
				{
					if (System.IO.File.Exists(lastName))
					{
						System.IO.File.Delete(lastName);
					}
					System.IO.File.Move(firstName, lastName);
				}
			}
			SwapFaces.firstTimeAdd = true;
			// The new picture is then handed to ImageLoader with index 0.
			ImageLoader.Instance.SaveTexture(tempTexRef, 0);
			PhotoSelector.isWebPhoto = false;
		}
	}

	/// <summary>
	/// Shows the overlay until the scene load finishes, checking once per frame.
	/// </summary>
	private System.Collections.IEnumerator LoadingScreen(AsyncOperation async)
	{
		loadingScreen.SetActive(true);
		while (!async.isDone)
		{
			yield return 0;
		}
		loadingScreen.SetActive(false);
	}

	public void BackToMenu()
	{
		// Clears the shared statics so that a later edit starts with no photos carried over.
		MenuControl.isTwoImages = false;
		firstTexture = null;
		secondTexture = null;
		selectedTexture = null;
		PhotoSelector.isWebPhoto = PhotoSelector.isTwoWebPhoto = false;
		SceneManager.LoadScene("2DFaceSwapper");
	}

	/// <summary>
	/// The border follows the mask's position and size each frame and is shown only while the mask
	/// is.
	/// </summary>
	protected void Update()
	{
		borderRect.gameObject.SetActive(maskRect.gameObject.activeInHierarchy);
		if (borderRect.gameObject.activeInHierarchy)
		{
			borderRect.position = maskRect.position;
			borderRect.sizeDelta = maskRect.sizeDelta;
		}
	}

	/// <summary>
	/// Uses the same clamped, smoothed drag as MoveImage, applied to a point handle.
	/// </summary>
	public void DragPoint(RectTransform moverRect)
	{
		Vector3 newPos = Camera.main.ScreenToWorldPoint(Input.GetTouch(0).position) / canvasRect.localScale.x;
		Vector2 sizeHalf = moverRect.sizeDelta / 2f;
		float left = -_halfImageSize.x + sizeHalf.x;
		float right = _halfImageSize.x - sizeHalf.x;
		float bottom = -_halfImageSize.y + sizeHalf.y;
		float top = _halfImageSize.y - sizeHalf.y;
		Vector2 clampPos = new Vector2(Mathf.Clamp(newPos.x, left, right), Mathf.Clamp(newPos.y, bottom, top));
		Vector2 lerpPos = Vector2.Lerp(moverRect.localPosition, clampPos, 0.2f);
		moverRect.localPosition = lerpPos;
		// Only the handle named "1" gets extra handling: points 1 and 2 are snapped to share point
		// 0's row and column, and then the mask is rebuilt from the points.
		switch (moverRect.gameObject.name)
		{
		case "1":
			Points[1].position = new Vector3(Points[1].position.x, Points[0].position.y);
			Points[2].position = new Vector3(Points[0].position.x, Points[2].position.y);
			maskRect.SetLeftTopPosition(lerpPos);
			UpdateMask();
			break;
		}
	}

	/// <summary>
	/// The width is point 3's x minus point 0's x, and the height is point 0's y minus point 2's y,
	/// so point 0 is treated as top-left with points 2 and 3 below it.
	/// </summary>
	private void UpdateMask()
	{
		float x = Points[3].position.x - Points[0].position.x;
		float y = Points[0].position.y - Points[2].position.y;
		maskRect.SetSize(new Vector2(x, y));
		maskRect.SetLeftTopPosition(Points[0].position);
		maskRect.SetRightTopPosition(Points[1].position);
		maskRect.SetLeftBottomPosition(Points[2].position);
		maskRect.SetRightBottomPosition(Points[3].position);
	}
}
