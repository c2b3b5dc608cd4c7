/*
 * Finds the faces in editedTexture, swaps them in random pairs behind a break animation, then
 * fades in the result and charges coins for it. Swap checks the coins and starts the animation.
 * DetectFaces copies editedTexture into rgbaMat and runs DetectAndSwapFaces on a worker thread,
 * polling _showNewImage each frame until that thread finishes. With two or more faces,
 * WaitForFogAnimation, ImageCreation and ImageAppearance run in that order; with fewer,
 * FaceDetection shows a message instead. rgbaMat, detectResult, landmarkPoints and _facesDetected
 * are written by the worker and read on the main thread only after the flag is set.
 */
using OpenCVForUnity;
using FaceSwapperSample;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.SceneManagement;
using SA.Common.Pattern;
using System.Threading;
using OpenCVForUnity.FaceSwap;

public class SwapFaces : MonoBehaviour
{
	/// <summary>
	/// The picture every swap starts from; Start returns early while it is null, and OnBackButton
	/// replaces it with the last swapped texture before loading the next scene.
	/// </summary>
	public static Texture2D editedTexture;

	bool useDlibFaceDetecter = true;

	/// <summary>
	/// When isFilteringNonFrontalFaces is set, landmark sets whose frontal rate from
	/// FrontalFaceParam falls below this value are dropped.
	/// </summary>
	[Range(0, 1f)]
	public float frontalFaceRateLowerLimit;

	public bool isFilteringNonFrontalFaces;
	public bool isShowingFaceRects;
	public bool isShowingDebugFacePoints;
	bool useSeamlessCloneForPasteFaces;
	public bool isTest;
    public Texture2D testTexture;
	public ParticleSystem fog;
	public Transform swapObject;
	public GameObject tryWithNewOne;
	public GameObject saveB;
	public GameObject savedText;
	public GameObject loadingLibPopup;
	public Sprite _originSprite;
	public Sprite _swappedSprite;
	public RectTransform canvasRect;
	public Animator swapAnimator;
	public GameObject ShuffleButton;
	public static SwapFaces Instance;
	/// <summary>
	/// Stays true until the first DetectFaces takes the landmark detector from SplashPage, and it
	/// picks SwapStart over SwapLoop; OnBackButton sets it back to true before reloading the scene.
	/// </summary>
	public static bool firstTimeAdd = true;
	float imageScaleCoef = 1f;
	/// <summary>
	/// Working copy of editedTexture; the worker detects and swaps faces in it in place, and
	/// ImageCreation turns it into the shown texture.
	/// </summary>
	Mat rgbaMat;
	[HideInInspector]
	public List<UnityEngine.Rect> DetectResult;
	/// <summary>
	/// Face rectangles, kept index-aligned with landmarkPoints through every removal so that the
	/// face-rect drawing can index both with the same ids.
	/// </summary>
	List<OpenCVForUnity.Rect> detectResult;
	[HideInInspector]
	public List<List<Vector2>> landmarkPoints;
	private static DlibFaceLandmarkDetector.FaceLandmarkDetector faceLandmarkDetector;
	FrontalFaceParam frontalFaceParam;
	public Image newImage;
	bool _isOriginal;
	bool _showNewImage;
	/// <summary>
	/// Static, so it keeps counting across scene reloads; Swap shows an ad instead of swapping
	/// whenever it reaches a multiple of 5.
	/// </summary>
	static int SwapCount = 0;
	/// <summary>
	/// Written by the worker thread and read by DetectFaces once _showNewImage turns true.
	/// </summary>
	int _facesDetected = 0;

	void Start ()
	{
		Instance = this;
		if (editedTexture == null)
			return;
		if (_originSprite == null) {
			_originSprite = Sprite.Create (editedTexture, new UnityEngine.Rect (0, 0, editedTexture.width, editedTexture.height), Vector2.one / 0.5f);
		}
		swapObject.localScale = FixStoneScaleSize (editedTexture);
		Resources.Load<Material> ("Material/StoneCrush_Main").mainTexture = editedTexture;
	}

	/// <summary>
	/// Whatever the ratio, the result is (9.5 * width / height, 1, 9.5). Landscape sets it
	/// directly; for portrait, z = 9.5 / ratio always exceeds 9.5, so the correction resets z and
	/// scales x by the ratio. Example: 1080x1920 gives ratio 0.5625, z = 16.9 corrected to 9.5, and
	/// x = 5.34.
	/// </summary>
	Vector3 FixStoneScaleSize (Texture2D image)
	{
		float multiplicator = 9.5f;
		Vector3 localScale = new Vector3 (image.width, 1f, image.height);

		Screen.orientation = Screen.orientation;

		float ratio = (float)image.width / image.height;
		if (ratio > 1) {
			localScale.z = multiplicator;
			localScale.x = localScale.z * ratio;
		} else {
			localScale.x = multiplicator;
			localScale.z = localScale.x / ratio;
			// correction
			if (localScale.z > multiplicator) {
				localScale.z = multiplicator;
				localScale.x = localScale.x * ratio;	
			}
		}
		return localScale;
	}

	/// <summary>
	/// Entry point for a swap; with needSound false the every-fifth-swap ad is skipped. SwapCount
	/// rises even when coins are short and the shop opens, so those attempts count towards the
	/// fifth.
	/// </summary>
	public void Swap (bool needSound = true)
	{
		PhotoSelector.Instance.ClearRepeater();
		Control.PlayClick ();
		SwapCount++;
		// Coins are only checked here; ImageAppearance deducts them, and only once a swap with two
		// or more faces has finished.
		if (ShopManager.Instance.lols >= PhotoSelector.Instance.CurrentPrice) {
			if (SwapCount % 5 == 0 && needSound) {
				PhotoSelector.Instance.WatchAds (2);
			} else {
				PhotoSelector.Instance.gameObject.SetActive (false);
				if (!swapAnimator.gameObject.activeInHierarchy) {
					AnimController.Instance.DisableAnimations ();
					swapAnimator.gameObject.SetActive (true);
				}
				AnimController.Instance.allowBurn = true;
				newImage.color = new Color (1, 1, 1, 0);
				swapAnimator.Stop ();
				swapAnimator.Rebind ();
				// SwapStart plays only before the first detection, because DetectFaces clears
				// firstTimeAdd.
				swapAnimator.Play (firstTimeAdd ? "SwapStart" : "SwapLoop");
				Control.PlayBreak ();
				// Detection starts 0.3 s after the animation, and DetectFaces waits a further
				// second before it reads the picture.
				Invoke ("StartDetectFaces", 0.3f);
			}
		} else {
			PhotoSelector.Instance.OpenShop ();
		}
	}

	void StartDetectFaces ()
	{
		StartCoroutine (DetectFaces ());
	}

	IEnumerator DetectFaces ()
	{
		PhotoSelector.Instance.gameObject.SetActive (false);
		_isOriginal = true;
		if (firstTimeAdd) {
			firstTimeAdd = false;
			// The detector is static and is taken from SplashPage only once; later swaps reuse it
			// until OnBackButton reloads the scene.
			faceLandmarkDetector = SplashPage.faceLandmarkDetector;
			yield return 0;
		}
		yield return new WaitForSeconds (1f);
		frontalFaceParam = new FrontalFaceParam ();
		// Every swap starts from editedTexture, so repeated shuffles never build on an earlier
		// result; the earlier swap's Mat is released.
		if (rgbaMat != null)
			rgbaMat.Dispose ();
		rgbaMat = new Mat (editedTexture.height, editedTexture.width, CvType.CV_8UC4);
		Utils.texture2DToMat (editedTexture, rgbaMat);
		detectResult = new List<OpenCVForUnity.Rect> ();
		// Create and start swap faces; the flag is cleared first, so the loop waits for this thread.
		_showNewImage = false;
		Thread thread = new Thread(new ThreadStart(DetectAndSwapFaces));
        thread.Priority = System.Threading.ThreadPriority.Lowest;
        thread.Start();
		// Yields one frame at a time until the worker sets the flag as its last step, so rgbaMat
		// and _facesDetected are complete when read below.
		while (!_showNewImage) {
			yield return 0;
		}
		// FaceDetection returns false only for two or more faces, and only that case goes on to
		// the fog and the new image.
		if (!FaceDetection (_facesDetected))
			StartCoroutine (WaitForFogAnimation ());
	}

	/// <summary>
	/// Fills detectResult and landmarkPoints from rgbaMat, swaps faces in rgbaMat in place, then
	/// stores the kept count and sets _showNewImage last. It expects the empty detectResult and the
	/// detector that DetectFaces prepares.
	/// </summary>
	public void DetectAndSwapFaces ()
	{
		if (useDlibFaceDetecter) {
			OpenCVForUnityUtils.SetImage (faceLandmarkDetector, rgbaMat);
			DetectResult = faceLandmarkDetector.Detect ();
			foreach (var rect in DetectResult) {
				detectResult.Add (new OpenCVForUnity.Rect ((int)rect.x, (int)rect.y, (int)rect.width, (int)rect.height));
			}
		} else {
			// Cascade path: works on an equalized gray image with scale step 1.1, 2 neighbours and
			// a minimum face size of 5% of the image width.
			CascadeClassifier cascade = new CascadeClassifier (OpenCVForUnity.Utils.getFilePath ("haarcascade_frontalface_alt.xml"));
			Mat grayMat = new Mat ();
			Imgproc.cvtColor (rgbaMat, grayMat, Imgproc.COLOR_RGBA2GRAY);
			MatOfRect faces = new MatOfRect ();
			Imgproc.equalizeHist (grayMat, grayMat);
			cascade.detectMultiScale (grayMat, faces, 1.1f, 2, 2, new Size (grayMat.cols () * 0.05, grayMat.cols () * 0.05), new Size ());

			// Replaces the empty list that DetectFaces created.
			detectResult = faces.toList ();
		}
		// The landmark detector needs the image on both paths, because the cascade path has not
		// given it one yet.
		OpenCVForUnityUtils.SetImage (faceLandmarkDetector, rgbaMat);

		//detect landmark points
		landmarkPoints = new List<List<Vector2>> ();

		// Iterates over a copy, so rectangles can be removed from detectResult inside the loop.
		foreach (var rect in detectResult.ToArray ()) {
			//detect face points
			UnityEngine.Rect openCVRectAngle = new UnityEngine.Rect (rect.x, rect.y, rect.width, rect.height);

			List<Vector2> points = faceLandmarkDetector.DetectLandmark (openCVRectAngle);
			// A face with no landmarks is dropped from both lists, so they keep the same order.
			if (points.Count > 0) {
				landmarkPoints.Add (points);
			} else {
				detectResult.Remove (rect);
			}
		}

		//filter Non Frontal Faces
		if (isFilteringNonFrontalFaces) {
			for (int i = 0; i < landmarkPoints.Count; i++) {
				if (frontalFaceParam.getFrontalFaceRate (landmarkPoints [i]) < frontalFaceRateLowerLimit) {
					// The index i is shared by both lists, which keep the same order.
					detectResult.RemoveAt (i);
					landmarkPoints.RemoveAt (i);
					// Steps back so that the element shifted into index i is checked next.
					i--;
				}
			}
		}

		int[] faceIds = new int[landmarkPoints.Count];
		for (int i = 0; i < faceIds.Length; i++) {
			faceIds [i] = i;
		}

		// Ordering by fresh Guids shuffles the ids, so each swap pairs different faces at random.
		faceIds = faceIds.OrderBy (i => Guid.NewGuid ()).ToArray ();

		if (landmarkPoints.Count >= 2) {
			DlibFaceSwapper faceSwapper = new DlibFaceSwapper ();
			faceSwapper.useSeamlessCloneForPasteFaces = useSeamlessCloneForPasteFaces;
			faceSwapper.isShowingDebugFacePoints = isShowingDebugFacePoints;
			int sourceNumber = 0;
			int destinationNumber = 0;
			// Pairs the shuffled ids as (0,1), (2,3) and so on; with an odd count the last face
			// stays unchanged. Example: 5 faces give i = 0 and 2, so two swaps and one face left
			// as it was.
			for (int i = 0; i < faceIds.Length - 1; i = i + 2) {
				sourceNumber = faceIds [i];
				destinationNumber = faceIds [i + 1];

				faceSwapper.SwapFaces (rgbaMat, landmarkPoints [sourceNumber], landmarkPoints [destinationNumber], 1f);
			}
		}
		// Counted after filtering, so faces dropped for missing landmarks or a non-frontal pose do
		// not count towards the two required.
		_facesDetected = landmarkPoints.Count;

		if (isShowingFaceRects) {
			// UnityEngine.Random may be called only on the main thread; this runs on the worker.
			System.Random random = new System.Random ();
			int sourceNumber = 0;
			int destinationNumber = 0;
			for (int i = 0; i < faceIds.Length - 1; i = i + 2) {

				sourceNumber = faceIds [i];
				destinationNumber = faceIds [i + 1];
				// Outlines the same pairs that were swapped, both faces of a pair in one random
				// color.
				UnityEngine.Rect sourceOpenCVRectAngle = new UnityEngine.Rect (detectResult [sourceNumber].x, detectResult [sourceNumber].y, detectResult [sourceNumber].width, detectResult [sourceNumber].height);
				UnityEngine.Rect destinationOpenCVRectAngle = new UnityEngine.Rect (detectResult [destinationNumber].x, detectResult [destinationNumber].y, detectResult [destinationNumber].width, detectResult [destinationNumber].height);
				Scalar randomColor = new Scalar (random.Next (0, 256), random.Next (0, 256), random.Next (0, 256), 255);
				OpenCVForUnityUtils.DrawFaceRect (rgbaMat, sourceOpenCVRectAngle, randomColor, 2);
				OpenCVForUnityUtils.DrawFaceRect (rgbaMat, destinationOpenCVRectAngle, randomColor, 2);
			}
		}

		// Create image
		_showNewImage = true;
	}

	/// <summary>
	/// Plays switch state 3, the explosion sound and the fog, and stops the burns; after one second
	/// it hides the animator and builds the new image.
	/// </summary>
	IEnumerator WaitForFogAnimation ()
	{
		swapAnimator.SetInteger ("switch", 3);
		Control.PlayExplosion ();
		fog.Play ();
		AnimController.Instance.allowBurn = false;
		AnimController.Instance.RemoveBurns ();
		yield return new WaitForSeconds (1);
		swapAnimator.gameObject.SetActive (false);
		ImageCreation ();
	}

	public void ImageCreation ()
	{
		// Size follows the Mat: cols give the width and rows give the height.
		Texture2D texture = new Texture2D (rgbaMat.cols (), rgbaMat.rows ());
		Utils.matToTexture2D (rgbaMat, texture);
		// The earlier swapped picture of this scene is replaced, so its texture is released.
		if (_swappedSprite != null)
			Destroy (_swappedSprite.texture);
		newImage.sprite = Sprite.Create (texture, new UnityEngine.Rect (0, 0, texture.width, texture.height), Vector2.one / 0.5f);
		_swappedSprite = newImage.sprite;
		newImage.SetNativeSize ();
		Vector2 FinalNewImageSize = newImage.GetComponent<RectTransform> ().sizeDelta;
		// Fixes the displayed height at 870 and keeps the aspect ratio; for a 1080x1920 picture
		// the width becomes 1080 * 870 / 1920 = 489.4.
		FinalNewImageSize.y = 870;
		FinalNewImageSize.x = texture.width * 870f / texture.height;
		newImage.GetComponent<RectTransform> ().sizeDelta = FinalNewImageSize;
		StartCoroutine (ImageAppearance ());
	}

	/// <summary>
	/// Charges the current price and resets both photo prices to zero, then raises alpha by 0.01
	/// per frame before enabling shaking and the save menu.
	/// </summary>
	IEnumerator ImageAppearance ()
	{
		newImage.gameObject.SetActive (false);
		PhotoSelector.Instance.gameObject.SetActive (true);
		ShopManager.Instance.ModLols (-PhotoSelector.Instance.CurrentPrice);
		PhotoSelector.FirstPrice = PhotoSelector.SecondPrice = 0;
		// Fade Settings
		Color color = new Color (1, 1, 1, 0);
		// Ends once alpha passes 1, roughly a hundred frames after starting from 0.
		while (color.a <= 1) {
			color.a += 0.01f;
			newImage.color = color;
			yield return 0;
		}
		GetComponent<ShakingLogic> ().canSwap = true;
		PhotoSelector.Instance.PutTalkingFace (false);
		// The result is shown; DetectFaces clears the flag again before each worker thread.
		_showNewImage = false;
		newImage.gameObject.SetActive (true);
		saveB.SetActive(true);
		saveB.GetComponent<ShareMenu>().open = true;
	}

	/// <summary>
	/// While a no-face or one-face message shows, reloads this scene from scratch. Otherwise clears
	/// the selection statics, keeps the swapped texture (or the original if there is none) as
	/// editedTexture, and loads 2DFaceSwapper asynchronously behind the black progress overlay.
	/// </summary>
	public void OnBackButton ()
	{
		PhotoSelector.Instance.ClearRepeater();
		swapObject.gameObject.SetActive (true);
		if (PhotoSelector.Instance.NoFaceDetection.activeSelf || PhotoSelector.Instance.OneFaceDetection.activeSelf) {
			if (PhotoSelector.Instance.imageLoader.activeSelf) {
				PhotoSelector.Instance.imageLoader.SetActive (false);	
				PhotoSelector.Instance.photoSelector.SetActive (true);
			}
			PhotoSelector.Instance.NoFaceDetection.SetActive (false);
			PhotoSelector.Instance.OneFaceDetection.SetActive (false);
			// The reloaded scene then plays SwapStart again and takes the detector from SplashPage
			// again.
			firstTimeAdd = true;
			SceneManager.LoadScene (SceneManager.GetActiveScene ().name);
		} else {
			EditTool.firstTexture = null;
			EditTool.secondTexture = null;
			EditTool.selectedTexture = null;
			MenuControl.isTwoImages = false;
		
			editedTexture = _swappedSprite != null ? _swappedSprite.texture : editedTexture;
			PhotoSelector.clickMenuButton = true;
			PhotoSelector.photos1 = null;
			PhotoSelector.photos2 = null;
			PhotoSelector.CurrentIndex = 0;
			PhotoSelector.isTwoPhoto = false;
			PhotoSelector.isWebPhoto = false;
			PhotoSelector.isTwoWebPhoto = false;
			Screen.sleepTimeout = SleepTimeout.NeverSleep;
			PhotoSelector.NeedImageLoader = true;

			StartCoroutine (LoadingScreenBlack (SceneManager.LoadSceneAsync ("2DFaceSwapper")));
		}
	}

	/// <summary>
	/// Shows ImageLoader's processing object while the load runs, checking isDone once per frame.
	/// </summary>
	IEnumerator LoadingScreen (AsyncOperation async)
	{
		ImageLoader.Instance.processing.SetActive (true);
		while (!async.isDone)
			yield return 0;
		ImageLoader.Instance.processing.SetActive (false);
	}

	/// <summary>
	/// Same wait, using PhotoSelector's black progress object instead.
	/// </summary>
	IEnumerator LoadingScreenBlack (AsyncOperation async)
	{
		PhotoSelector.Instance.ProgressGameObjectBlack.SetActive (true);
		while (!async.isDone)
			yield return 0;
		PhotoSelector.Instance.ProgressGameObjectBlack.SetActive (false);
	}

	public void OnShuffleButton ()
	{
		Swap ();
	}

	/// <summary>
	/// Faces detection messages show
	/// </summary>
	/// <param name="faceCount">Number of detected faces</param>
	bool FaceDetection (int faceCount)
	{
		// Returns true when the swap stops here: exactly one face shows the one-face message and
		// zero shows the no-face message, then burns stop and the photo selector returns.
		if (faceCount >= 2) {
			return false;
		}
		AnimController.Instance.allowBurn = false;
		AnimController.Instance.RemoveBurns ();
		GameObject message;
		if (faceCount == 1) {
			message = PhotoSelector.Instance.OneFaceDetection;
		} else {
			message = PhotoSelector.Instance.NoFaceDetection;
		}
		message.SetActive (true);
		_isOriginal = true;
		PhotoSelector.Instance.gameObject.SetActive (true);
		return true;
	}

	/// <summary>
	/// Each call flips the shown sprite; _isOriginal true means the original comes next.
	/// DetectFaces, FaceDetection and SetSprite reset it to true.
	/// </summary>
	public void ShowOriginalPhoto ()
	{
		newImage.sprite = _isOriginal ? _originSprite : _swappedSprite;
		PhotoSelector.Instance.PutTalkingFace (_isOriginal);
		_isOriginal = !_isOriginal;
	}

	/// <summary>
	/// Shows the swapped picture again; the next ShowOriginalPhoto shows the original.
	/// </summary>
	public void SetSprite ()
	{
		newImage.sprite = _swappedSprite;
		_isOriginal = true;
	}

	public void SaveSwappedImageToGallery ()
	{
		// Needs _swappedSprite, which ImageCreation sets.
		Singleton<UM_Camera>.Instance.SaveImageToGalalry (_swappedSprite.texture);
		saveB.SetActive (false);
		// The saved label grows to full size in 0.2 s, then shrinks back to zero after a 0.5 s
		// pause.
		savedText.GetComponent<RectTransform> ().DOScale (Vector3.one, 0.2f).OnComplete (() => {
			savedText.GetComponent<RectTransform> ().DOScale (Vector3.zero, 0.2f).SetDelay(0.5f);
		});
	}

	public void TryWithNewImage ()
	{
		// Only resets MenuControl.showSuccessfulText.
		MenuControl.showSuccessfulText = false;
	}
}
