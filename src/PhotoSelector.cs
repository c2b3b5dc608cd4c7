using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The photo menu of the face swap scene: the prices of the chosen photos, the panels and popups
/// that other screens open, the talking face and the video ads. Other screens leave flags in its
/// statics; Start acts on them when the scene opens again.
/// </summary>
public class PhotoSelector : MonoBehaviour
{
	public static PhotoSelector Instance;

	public static int FirstPrice;
	public static int SecondPrice;
	public static bool clickMenuButton;
	public static Texture2D photos1;
	public static Texture2D photos2;
	public static int CurrentIndex;
	public static bool isTwoPhoto;
	public static bool isWebPhoto;
	public static bool isTwoWebPhoto;
	public static bool NeedImageLoader;
	public static bool IsReplacePhoto;
	public static bool IsSavePopup;
	public static bool needShowResult;

	public GameObject NoFaceDetection;
	public GameObject OneFaceDetection;
	public GameObject imageLoader;
	public GameObject photoSelector;
	public GameObject ProgressGameObject;
	public GameObject ProgressGameObjectBlack;
	public GameObject SavePopup;
	public GameObject RateMePopup;
	public GameObject rewardPopup;
	public GameObject CancelAdsPopup;
	public GameObject shopPopup;
	public Text rewardPopupText;
	public VoiceMouthCropFaceSync talkingFace;
	// Nine slots; a tap on the photo swaps only while one is free.
	public GameObject[] _isPlaying = new GameObject[9];

	private bool _rewardedAd;

	public int CurrentPrice
	{
		get { return FirstPrice + SecondPrice; }
	}

	void Awake()
	{
		Instance = this;
	}

	void Start()
	{
		if (clickMenuButton)
		{
			clickMenuButton = false;
			photoSelector.SetActive(true);
		}
		if (NeedImageLoader)
		{
			NeedImageLoader = false;
			imageLoader.SetActive(true);
		}
		if (IsReplacePhoto)
		{
			IsReplacePhoto = false;
			SetPhoto(SwapFaces.editedTexture);
		}
		if (IsSavePopup)
		{
			IsSavePopup = false;
			SavePopup.SetActive(true);
		}
		if (needShowResult)
		{
			needShowResult = false;
			// SwapFaces.Instance is set in its Start, which may come after this one.
			SwapFaces swap = FindObjectOfType<SwapFaces>();
			swap.saveB.SetActive(true);
			// The swapped picture that was cropped and shared, kept by EditTool across the load.
			Texture2D swapped = EditTool.selectedTexture;
			EditTool.selectedTexture = null;
			swap._swappedSprite = Sprite.Create(swapped, new UnityEngine.Rect(0, 0, swapped.width, swapped.height), Vector2.one / 0.5f);
			swap.SetSprite();
			swap.newImage.rectTransform.sizeDelta = new Vector2(swapped.width * 870f / swapped.height, 870);
		}
	}

	public void SetPhoto(Texture2D photo)
	{
		if (CurrentIndex == 0)
			photos1 = photo;
		else
			photos2 = photo;
	}

	public void OpenShop()
	{
		shopPopup.SetActive(true);
	}

	/// <summary>
	/// kind 1 is the rewarded video; any other kind the simple one. UnityAd answers in AdClosed.
	/// </summary>
	public void WatchAds(int kind)
	{
		_rewardedAd = kind == 1;
		if (_rewardedAd)
			UnityAd.instance.ShowAdReward(gameObject);
		else
			UnityAd.instance.ShowAdSimple(gameObject);
	}

	public void AdClosed(string result)
	{
		if (_rewardedAd && result == "Finished")
			ShopManager.Instance.ModLols(Constants.LOLS_FOR_ADS);
		_rewardedAd = false;
	}

	/// <summary>
	/// Puts the talking mouth on the first swapped face: the mouth (landmarks 48 to 67) is cut from
	/// the picture newImage shows and placed where newImage shows it.
	/// </summary>
	public void PutTalkingFace(bool original)
	{
		SwapFaces swap = SwapFaces.Instance;
		if (swap.landmarkPoints == null || swap.landmarkPoints.Count == 0)
			return;
		Texture2D picture = (original ? swap._originSprite : swap._swappedSprite).texture;
		var mouth = swap.landmarkPoints[0].GetRange(48, 20);
		// Landmarks count rows from the top; the texture's rows start at the bottom.
		int left = Mathf.Clamp(Mathf.FloorToInt(mouth.Min(p => p.x)), 0, picture.width - 1);
		int top = Mathf.Clamp(Mathf.FloorToInt(mouth.Min(p => p.y)), 0, picture.height - 1);
		int width = Mathf.Clamp(Mathf.CeilToInt(mouth.Max(p => p.x)) - left, 1, picture.width - left);
		int height = Mathf.Clamp(Mathf.CeilToInt(mouth.Max(p => p.y)) - top, 1, picture.height - top);
		Texture2D mouthTexture = new Texture2D(width, height);
		mouthTexture.SetPixels(picture.GetPixels(left, picture.height - top - height, width, height));
		mouthTexture.Apply();

		RectTransform shown = swap.newImage.rectTransform;
		float unitsPerPixel = shown.sizeDelta.y / picture.height;
		Vector3 local = new Vector3((left + width / 2f - picture.width / 2f) * unitsPerPixel, (picture.height / 2f - top - height / 2f) * unitsPerPixel, 0);
		talkingFace.mouthCenter = shown.position + Vector3.Scale(shown.lossyScale, local);
		talkingFace.canvasRect = swap.canvasRect;
		talkingFace.mainImg.sprite = Sprite.Create(mouthTexture, new UnityEngine.Rect(0, 0, width, height), Vector2.one / 2);
		talkingFace.mainImg.rectTransform.sizeDelta = new Vector2(width, height) * unitsPerPixel;
		talkingFace.mainImg.transform.position = talkingFace.mouthCenter;
		talkingFace.gameObject.SetActive(true);
	}

	/// <summary>
	/// Hides the talking face, which stops its listening.
	/// </summary>
	public void ClearRepeater()
	{
		talkingFace.gameObject.SetActive(false);
	}
}
