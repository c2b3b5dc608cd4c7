using UnityEngine;
using System.Collections;

using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

/// <summary>
/// !! WARNING !!!  FOR USER THIS SCRIPT JUST ADD WEB PHOTOS to EDITOR
/// </summary>
public class WebSearch : MonoBehaviour
{

	/// <summary>
	/// Determines whether the loaded images are cached.
	/// </summary>
    public static bool cacheImages = false;


    JsonObj _jsonObj;

	/// <summary>
	/// Determines amount of loaded photos.
	/// </summary>
	int   _linkCount = 0;
    /// <summary>
    /// Index just past the last page shown, counted as a full page. LoadImagesB steps back from it.
    /// </summary>
    int   _tempCount = 0;

    private string _url;
    private string _keyword;
    /// <summary>
    /// Every thumbnail URL is this prefix plus the image URL. LoadHiqhQualityImage strips it by
    /// length to get the full image.
    /// </summary>
    private string _urlThumb = "http://media.example/thumb.php?img=";



    List<string> LinksOfTheImages = new List<string>();
    List<Sprite> SavedSprites     = new List<Sprite>();


    public RectTransform canvasRect;

    public RectTransform successfulText;
    public GridLayoutGroup grid;
    public Image ImagePreview;
    public InputField inputText;

    Coroutine LoadHighQualityImage;

    public GameObject nextB;
    public GameObject previousB;

	public GameObject selectedImage;



	public GameObject addMenu2;

    public List<Image> WebImages;//Images grid(7 pieaces)
    public GameObject AcceptButton;//the SelectButton image after narow image choose;



	public GameObject WaitTextGameObject;

	/// <summary>
	/// Starting this instance.
	/// </summary>
	void Start()
	{
		inputText.shouldHideMobileInput = true;
	}


    void Update()
	{
		TouchScreenKeyboard.hideInput = true;
	}


	/// <summary>
	/// generate url to JSon string, call GetImagesFromWeb(1 Corutine).
	/// </summary>
    public void SaveWordSearch()
    {
        ClearWebSearchData();
        // Escaped, so an ampersand, a hash or a letter outside ASCII stays part of the key.
        _keyword = System.Uri.EscapeDataString(inputText.text);
        while (_keyword.Contains(" "))
            _keyword = _keyword.Replace(" ", "+");
        StartCoroutine(GetImagesFromWeb());
    }



    void ClearWebSearchData()
    {
        LinksOfTheImages.Clear();
        SavedSprites.Clear();
        // Stops an earlier search still loading, so its pictures cannot land on the new page.
        StopAllCoroutines();
        nextB.SetActive(false);
        previousB.SetActive(false);
        for (int i = 0; i < WebImages.Count; i++)
            WebImages[i].enabled = false;
        _linkCount = 0;
    }


	/// <summary>
    /// Gets images urls from SWAPFACE-sensOr to LinksOfTheImages
	/// </summary>
    IEnumerator GetImagesFromWeb()
    {

		WaitTextGameObject.SetActive(true); 

		// Start a download of the given URL		
        _url = "http://media.example/searchImages2.php?key=" + _keyword;
        WWW www = new WWW(_url);

		yield return www;

		// Parse JSon; a failed request finds nothing.
        _jsonObj = www.error == null ? JsonUtility.FromJson<JsonObj>(www.text) : null;


        if (_jsonObj != null && _jsonObj.searchResultList != null)
            for (int i = 0; i < _jsonObj.searchResultList.Count; i++)
                LinksOfTheImages.Add(_urlThumb + _jsonObj.searchResultList[i].imgurl);




		// Fewer than seven pictures still fill part of the page; none ends the wait.
		if (0 == LinksOfTheImages.Count)
		{
			WaitTextGameObject.SetActive(false);
			yield break;
		}

		StartCoroutine(Load7Images(true));
    }

	/// <summary>
	/// Loads images button (Next or Previous).
	/// </summary>
	/// <param name="isLoadNext">If set to <c>true</c> is load next.</param>
    public void LoadImagesB(bool isLoadNext)
    {
        for (int i = 0; i < WebImages.Count; i++)
            WebImages[i].enabled = false;
        if (!isLoadNext)
        {
            // Stepping back two pages from _tempCount gives the previous page's start. With 7
            // cells and _tempCount 14, loading restarts at 0.
            _linkCount = _tempCount - WebImages.Count * 2;
            if (cacheImages)
                for (int i = _linkCount; i < WebImages.Count; i++)
                    WebImages[i].name = "img" + (i + 1).ToString();
        }
        nextB.SetActive(false);
        previousB.SetActive(false);
        StartCoroutine(Load7Images(isLoadNext));
    }



	/// <summary>
	/// Loads images urls from LinksOfTheImages to WebImages, set Next|| Previous GameObject.
	/// </summary>
	/// <returns>The 7_ images.</returns>
    IEnumerator Load7Images(bool isLoadNext)
    {
        for (int i = 0; i < WebImages.Count; i++)
        {
            // The links ran out partway through the page.
            if (_linkCount == LinksOfTheImages.Count)
            {
                // A previous page is there only when this page did not start at the first picture.
                previousB.SetActive(_linkCount > i);
                nextB.SetActive(false);
                // Counted as if the page were full. With 17 links, the last page starts at 14 and
                // stops at i = 3, so 17 - 3 + 7 = 21, and stepping back gives 21 - 14 = 7.
                _tempCount = _linkCount - i + WebImages.Count;
                WaitTextGameObject.SetActive(false);
                yield break;
            }
            // With caching on, a picture seen before is reused instead of downloaded again.
            if (cacheImages && SavedSprites.Count > _linkCount)
            {
                WebImages[i].sprite = SavedSprites[_linkCount];
                ++_linkCount;
                WebImages[i].name = "img" + _linkCount;
            }
            else
            {
                WWW imageRequest = new WWW(LinksOfTheImages[_linkCount]);
                ++_linkCount;
                // GetComponentsInChildren also returns the cell's own Image first, so index 1 is
                // the progress bar, found even when inactive.
                var progressBar = WebImages[i].GetComponentsInChildren<Image>(true)[1];
                progressBar.enabled = true;
                while (!imageRequest.isDone)
                {
                    progressBar.fillAmount = imageRequest.progress;
                    yield return 0;
                }
                WaitTextGameObject.SetActive(false);


                progressBar.enabled = false;
                progressBar.fillAmount = 0;
                Texture2D tex = imageRequest.texture;
                WebImages[i].sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), Vector2.one / 2);
                // The name holds the 1-based link number, which LoadHiqhQualityImage reads back.
                WebImages[i].name = "img" + _linkCount;
                if (cacheImages && SavedSprites.Count <= _linkCount)
                    SavedSprites.Add(WebImages[i].sprite);
            }
            WebImages[i].enabled = true;
        }
        WaitTextGameObject.SetActive(false);
        // A full page offers the next one while pictures are left, and the previous one after the first.
        nextB.SetActive(_linkCount < LinksOfTheImages.Count);
        previousB.SetActive(_linkCount > WebImages.Count);

        // Stored only past the first page, the only place where Previous can be used.
        if (_linkCount > WebImages.Count)
            _tempCount = _linkCount;
    }

	/// <summary>
	/// Loads the hiqh quality image.
	/// </summary>
	/// <param name="imgNumber">Image number.</param>
    public void SelectImage(int imgNumber)
	{
        LoadHighQualityImage = StartCoroutine(LoadHiqhQualityImage(imgNumber));
    }

	/// <summary>
	/// Texture2D rectangle finding, and replace = this image.
	/// </summary>
	/// <returns>The hiqh quality image.</returns>
	/// <param name="imgNumber">Image number.</param>
    IEnumerator LoadHiqhQualityImage(int imgNumber)
    {
        // Drops the three-letter "img" prefix; the number minus one is the index in
        // LinksOfTheImages.
        int choseLink = int.Parse(WebImages[imgNumber].name.Remove(0, 3));
        WWW imageRequest = new WWW(LinksOfTheImages[choseLink - 1].Remove(0, _urlThumb.Length));

        PhotoSelector.Instance.ProgressGameObject.SetActive(true);

        selectedImage.SetActive(true);
        // Accept waits for the picture, so it never takes an earlier or empty preview.
        AcceptButton.SetActive(false);
        while (!imageRequest.isDone)
        {
            yield return 0;
        }

        PhotoSelector.Instance.ProgressGameObject.SetActive(false);
        Texture2D tex = imageRequest.texture;
        Sprite imgSprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), Vector2.one / 2);

        ImagePreview.sprite = imgSprite;

        AcceptButton.SetActive(true);

    }

	/// <summary>
	/// Dismiss the menu, then send result to Editor.
	/// </summary>
	/// <param name="tex">Image Display</param>
	public void AcceptImage(Image tex)
    {
        // The web photo is charged only when accepted, not when previewed.
        ShopManager.Instance.ModLols(-Constants.LOLS_FOR_WEB_PHOTO);
        // CurrentIndex 1 marks the photo as the second of the two.
        PhotoSelector.isTwoWebPhoto = PhotoSelector.CurrentIndex == 1;
        PhotoSelector.isWebPhoto = true;
        EditTool.selectedTexture = tex.sprite.texture;  
        PhotoSelector.Instance.SetPhoto(EditTool.selectedTexture);
		SceneManager.LoadScene("EditingScene");
    }

	/// <summary>
	/// Cancels image selection, and hide menus.
	/// </summary>
    public void CancelImage()
    {
        // Only an open preview has a download and a progress display to stop.
        if (selectedImage.activeInHierarchy)
        {
            StopCoroutine(LoadHighQualityImage);
            PhotoSelector.Instance.ProgressGameObject.SetActive(false);
            selectedImage.GetComponentsInChildren<Image>()[1].sprite = null;
            selectedImage.GetComponentsInChildren<Button>(true)[0].gameObject.SetActive(false);
            selectedImage.SetActive(false);

            AcceptButton.SetActive(false);
        }
    }
}
