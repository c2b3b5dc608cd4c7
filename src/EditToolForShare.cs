using DG.Tweening;
using MyExtensions;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Edit screen: fit the selected photo to the canvas, then crop, rotate, pan and pinch a square
/// mask before handing the result to the swap scene.
/// </summary>
public class EditToolForShare : MonoBehaviour
{
	public static Texture2D firstTexture;

	public static Texture2D secondTexture;

	public static Texture2D selectedTexture;

	private Texture2D _editTexture;

	private Vector2 _halfImageSize;

	private bool _isCroped;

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
		// The coefficient is the larger of the texture-to-canvas ratios, so dividing the native
		// size by it fits the picture inside the canvas. For a 2000x1000 texture on a 1000x1000
		// canvas it is 2, and the picture shows at 1000x500.
		float num = CalculateScaleCoef(_editTexture);
		editImage.SetNativeSize();
		editImage.rectTransform.sizeDelta /= num;
		maskChildRect.GetComponent<Image>().SetNativeSize();
		maskChildRect.sizeDelta /= num;
		// Run this after the sizes are set, because moving, pinching and cropping all clamp
		// against this half size.
		DetectImageRect();
	}

	public void DetectImageRect()
	{
		_halfImageSize = editImage.rectTransform.sizeDelta / 2f;
	}

	public void ActivateEditElements()
	{
		if (!_isCroped)
		{
			maskRect.gameObject.SetActive(!maskRect.gameObject.activeInHierarchy);
		}
		// 1 means the panel is closed and opens; 0 means it collapses. The value is also the
		// tween's target Y scale, so the panel is deactivated only once the collapse finishes.
		int num = ((!editElementsRect.gameObject.activeInHierarchy) ? 1 : 0);
		if (num == 1)
		{
			editElementsRect.gameObject.SetActive(true);
			if (!_isCroped)
			{
				editImage.color = _colorBG;
			}
		}
		else
		{
			editImage.color = Color.white;
		}
		editElementsRect.DOScaleY(num, 0.3f).OnComplete(delegate
		{
			if (num == 0)
			{
				editElementsRect.gameObject.SetActive(false);
			}
		});
	}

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
		// Start rebuilds the sprite from selectedTexture, which discards every crop and rotation
		// made so far.
		Start();
		_isCroped = false;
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
		Texture2D texture2D = RotateTexture(rotImage.sprite.texture, _rotateDirection);
		// The replaced picture is released; the opened photo stays for CancelAllChanges.
		if (rotImage.sprite.texture != selectedTexture) Destroy(rotImage.sprite.texture);
		rotImage.sprite = Sprite.Create(texture2D, new Rect(0f, 0f, texture2D.width, texture2D.height), Vector2.one / 2f);
		// Rotation swaps width and height, so the fit coefficient has to be recomputed from the
		// new texture.
		float num = CalculateScaleCoef(texture2D);
		rotImage.rectTransform.sizeDelta = rotImage.sprite.textureRect.size / num;
		// Index 0 of each child array is rotImage itself. Indices 1 and 2 follow the child order
		// in the hierarchy, so reordering the children breaks these lines.
		rotImage.GetComponentsInChildren<Image>(true)[2].sprite = rotImage.sprite;
		RectTransform[] componentsInChildren = rotImage.GetComponentsInChildren<RectTransform>(true);
		componentsInChildren[2].sizeDelta = rotImage.rectTransform.sizeDelta;
		componentsInChildren[2].localPosition = Vector3.zero;
		componentsInChildren[1].sizeDelta = new Vector2(400f, 400f);
		componentsInChildren[1].localPosition = Vector3.zero;
		_halfImageSize = rotImage.rectTransform.sizeDelta / 2f;
		_editTexture = texture2D;
		_editTexture.Apply();
		loadingText.SetActive(false);
	}

	/// <summary>
	/// Dividing by the larger ratio keeps both dimensions within the canvas.
	/// </summary>
	private float CalculateScaleCoef(Texture2D tex)
	{
		float num = (float)tex.width / canvasRect.sizeDelta.x;
		float num2 = (float)tex.height / canvasRect.sizeDelta.y;
		float result = ((!(num >= num2)) ? num2 : num);
		return result;
	}

	public void CutImage()
	{
		if (!cancelB.activeInHierarchy)
		{
			cancelB.SetActive(true);
		}
		float num = CalculateScaleCoef(_editTexture);
		// This converts the mask from canvas units to texture pixels. The offset is measured from
		// the image's bottom-left corner, which matches GetPixels' origin. With a half size of
		// 500x250, a 400x400 mask at the centre and a coefficient of 2, the block is x=600, y=100,
		// 800x800.
		int num2 = Mathf.FloorToInt(Mathf.FloorToInt(maskRect.sizeDelta.x) * num);
		int num3 = Mathf.FloorToInt(Mathf.FloorToInt(maskRect.sizeDelta.y) * num);
		int x = Mathf.FloorToInt((Mathf.CeilToInt(_halfImageSize.x) - Mathf.FloorToInt(maskRect.sizeDelta.x / 2f) + Mathf.CeilToInt(maskRect.localPosition.x)) * num);
		int y = Mathf.FloorToInt((Mathf.CeilToInt(_halfImageSize.y) - Mathf.FloorToInt(maskRect.sizeDelta.y / 2f) + Mathf.CeilToInt(maskRect.localPosition.y)) * num);
		// The block must lie inside the texture. The clamps in ScaleImage and MoveImage bound the
		// mask to the displayed image.
		Color[] pixels = _editTexture.GetPixels(x, y, num2, num3);
		Texture2D texture2D = new Texture2D(num2, num3);
		texture2D.SetPixels(0, 0, num2, num3, pixels);
		texture2D.Apply();
		editImage.sprite = Sprite.Create(texture2D, new Rect(0f, 0f, texture2D.width, texture2D.height), Vector2.one / 0.5f);
		editElementsRect.GetComponentsInChildren<Image>(true)[3].gameObject.SetActive(false);
		editImage.color = Color.white;
		editImage.SetNativeSize();
		editImage.rectTransform.sizeDelta /= CalculateScaleCoef(editImage.sprite.texture);
		maskRect.gameObject.SetActive(false);
		// Once cropped, ActivateEditElements no longer re-shows the mask or dims the image.
		_isCroped = true;
	}

	private void ScaleImage(RectTransform scaleObjRect)
	{
		Touch touch = Input.GetTouch(0);
		Touch touch2 = Input.GetTouch(1);
		// Previous finger distance minus current distance is positive when the fingers pinch
		// together, so the mask shrinks. The factor of 1.5 amplifies the gesture.
		Vector2 vector = touch.position - touch.deltaPosition;
		Vector2 vector2 = touch2.position - touch2.deltaPosition;
		float magnitude = (vector - vector2).magnitude;
		float magnitude2 = (touch.position - touch2.position).magnitude;
		float num = magnitude - magnitude2;
		// The limit is twice the nearest distance from the mask centre to an image edge, so the
		// square stays inside the image. With a half size of 500x250 at (100,50), that gives 400.
		float num2 = _halfImageSize.x - Mathf.Abs(scaleObjRect.localPosition.x);
		float num3 = _halfImageSize.y - Mathf.Abs(scaleObjRect.localPosition.y);
		float max = ((!(num2 > num3)) ? (num2 * 2f) : (num3 * 2f));
		scaleObjRect.sizeDelta -= new Vector2(num, num) * 1.5f;
		scaleObjRect.sizeDelta = new Vector2(Mathf.Clamp(scaleObjRect.sizeDelta.x, 300f, max), Mathf.Clamp(scaleObjRect.sizeDelta.y, 300f, max));
	}

	private void MoveImage(RectTransform moverRect)
	{
		Vector3 position = Camera.main.ScreenToWorldPoint(Input.GetTouch(0).position) / canvasRect.localScale.x;
		Vector2 vector = moverRect.sizeDelta / 2f;
		float num = 0f - _halfImageSize.x + vector.x;
		float num2 = _halfImageSize.x - vector.x;
		float num3 = 0f - _halfImageSize.y + vector.y;
		float num4 = _halfImageSize.y - vector.y;
		Vector2 vector2 = new Vector2(Mathf.Clamp(position.x, num, num2), Mathf.Clamp(position.y, num3, num4));
		// Lerping 20% of the way each frame smooths the drag toward the clamped target.
		moverRect.localPosition = Vector2.Lerp(moverRect.localPosition, vector2, 0.2f);
		// The first child moves the opposite way, so the picture seen through the mask window
		// stays aligned with the image underneath.
		moverRect.GetChild(0).localPosition = Vector2.Lerp(moverRect.GetChild(0).localPosition, -vector2, 0.2f);
	}

	private Texture2D RotateTexture(Texture2D image, int direction)
	{
		// Width and height swap, and mipmaps are off.
		Texture2D texture2D = new Texture2D(image.height, image.width, image.format, false);
		Color32[] source = image.GetPixels32();
		source = RotateTextureGrid(source, image.width, image.height, direction);
		texture2D.SetPixels32(source);
		texture2D.Apply();
		return texture2D;
	}

	private Color32[] RotateTextureGrid(Color32[] pixels, int texWidth, int texHeight, int direction)
	{
		Color32[] array = new Color32[texWidth * texHeight];
		if (direction == 1)
		{
			for (int i = 0; i < texHeight; i++)
			{
				for (int j = 0; j < texWidth; j++)
				{
					// Source (x,y) maps to (y, width-1-x), which is a 90° clockwise turn with a
					// bottom-up row order. Any other direction value turns counter-clockwise.
					array[i + (texWidth - 1 - j) * texHeight] = pixels[j + i * texWidth];
				}
			}
		}
		else
		{
			for (int k = 0; k < texHeight; k++)
			{
				for (int l = 0; l < texWidth; l++)
				{
					array[texHeight - 1 - k + l * texHeight] = pixels[l + k * texWidth];
				}
			}
		}
		return array;
	}

	public Texture2D MergeTwoPhoto(Texture2D firstObj, Texture2D secondObj)
	{
		// Both branches end with equal heights, up to flooring. For a first photo of 800x1200 and
		// a second of 1000x600, the ratio is 2 and the first becomes 400x600.
		float num = (float)firstObj.height / (float)secondObj.height;
		if (firstObj.width < secondObj.width)
		{
			firstObj = ResizeTexture.ResizeSourceTexture(firstObj, ImageFilterMode.Average, Mathf.Floor((float)firstObj.width / num), Mathf.Floor((float)firstObj.height / num));
		}
		else
		{
			secondObj = ResizeTexture.ResizeSourceTexture(secondObj, ImageFilterMode.Average, Mathf.Floor((float)secondObj.width * num), Mathf.Floor((float)secondObj.height * num));
		}
		int num2 = ((firstObj.width >= secondObj.width) ? firstObj.width : secondObj.width);
		int num3 = ((firstObj.height >= secondObj.height) ? firstObj.height : secondObj.height);
		int num4 = ((firstObj.width >= secondObj.width) ? secondObj.width : firstObj.width);
		// The merged width is the sum of both widths. The first photo goes on the left and the
		// second directly to its right.
		Texture2D texture2D = new Texture2D(num2 + num4, num3);
		texture2D.SetPixels(0, 0, firstObj.width, firstObj.height, firstObj.GetPixels());
		texture2D.SetPixels(firstObj.width, 0, secondObj.width, secondObj.height, secondObj.GetPixels());
		texture2D.Apply();
		return texture2D;
	}

	public void EndEdit()
	{
		Control.PlayClick();
		if (!MenuControl.isTwoImages)
		{
			SwapFaces.editedTexture = editImage.sprite.texture;
			StartCoroutine(LoadingScreen(SceneManager.LoadSceneAsync("2DFaceSwapper")));
		}
		else
		{
			Texture2D texture2D = null;
			// The first pass stores the first photo and returns to the swap scene. The second pass
			// merges it with the current one.
			if (0 == PhotoSelector.CurrentIndex)
			{
				firstTexture = (texture2D = editImage.sprite.texture);
				SwapFaces.editedTexture = editImage.sprite.texture;
				PhotoSelector.FirstPrice = (PhotoSelector.isWebPhoto ? 2 : 1);
				PhotoSelector.CurrentIndex = 1;
				StartCoroutine(LoadingScreen(SceneManager.LoadSceneAsync("2DFaceSwapper")));
			}
			else
			{
				secondTexture = (texture2D = editImage.sprite.texture);
				SwapFaces.editedTexture = MergeTwoPhoto(firstTexture, secondTexture);
				PhotoSelector.SecondPrice = (PhotoSelector.isWebPhoto ? 2 : 1);
				PhotoSelector.CurrentIndex = 1;
				PhotoSelector.isTwoPhoto = true;
				StartCoroutine(LoadingScreen(SceneManager.LoadSceneAsync("2DFaceSwapper")));
			}
			// This shifts cached oldimg0..5 up to oldimg1..6, starting from the top so nothing is
			// overwritten before it moves. The target is deleted first because File.Move does not
			// overwrite. Slot 0 is then free for SaveTexture.
			for (int num = 5; num >= 0; num--)
			{
				string text = string.Format(Application.temporaryCachePath + "/oldimg{0}.png", num);
				string text2 = $"{Application.temporaryCachePath}/oldimg{num + 1}.png";
				if (System.IO.File.Exists(text))
				{
					if (System.IO.File.Exists(text2))
					{
						System.IO.File.Delete(text2);
					}
					System.IO.File.Move(text, text2);
				}
			}
			SwapFaces.firstTimeAdd = true;
			ImageLoader.Instance.SaveTexture(texture2D, 0);
			PhotoSelector.isWebPhoto = false;
		}
	}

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
		MenuControl.isTwoImages = false;
		firstTexture = null;
		secondTexture = null;
		selectedTexture = null;
		PhotoSelector.isWebPhoto = (PhotoSelector.isTwoWebPhoto = false);
		SceneManager.LoadScene("2DFaceSwapper");
	}

	protected void Update()
	{
		// The border mirrors the mask's visibility, position and size every frame.
		borderRect.gameObject.SetActive(maskRect.gameObject.activeInHierarchy);
		if (borderRect.gameObject.activeInHierarchy)
		{
			borderRect.position = maskRect.position;
			borderRect.sizeDelta = maskRect.sizeDelta;
		}
	}

	public void DragPoint(RectTransform moverRect)
	{
		Vector3 position = Camera.main.ScreenToWorldPoint(Input.GetTouch(0).position) / canvasRect.localScale.x;
		Vector2 vector = moverRect.sizeDelta / 2f;
		float num = 0f - _halfImageSize.x + vector.x;
		float num2 = _halfImageSize.x - vector.x;
		float num3 = 0f - _halfImageSize.y + vector.y;
		float num4 = _halfImageSize.y - vector.y;
		Vector2 vector2 = new Vector2(Mathf.Clamp(position.x, num, num2), Mathf.Clamp(position.y, num3, num4));
		Vector2 vector3 = Vector2.Lerp(moverRect.localPosition, vector2, 0.2f);
		moverRect.localPosition = vector3;
		switch (moverRect.gameObject.name)
		{
		case "1":
			Points[1].position = new Vector3(Points[1].position.x, Points[0].position.y);
			Points[2].position = new Vector3(Points[0].position.x, Points[2].position.y);
			maskRect.SetLeftTopPosition(vector3);
			UpdateMask();
			break;
		}
	}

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
