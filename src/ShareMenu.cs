/*
 * Drives the share panel: ClickIcon stores the tapped button and runs ShareImage, which hides the
 * photo icons and NeedHideObjects, shows the share logo, and turns on the screenshot camera for
 * one frame before restoring everything. CropAndShare instead hands the swapped texture and the
 * button's name to EditTool and opens the editing scene. Update swaps the toggle sprite, raises
 * the share bonus popup once per share_finished signal, and eases the panel height between its
 * start size and 1070.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.SceneManagement;

public class ShareMenu : MonoBehaviour {
    public static bool share_finished;
    public GameObject all_sharepic;
    public GameObject all_sharevideo;
    public RectTransform back;
    Vector2 end_size;
    public GameObject fb_sharepic;
    public GameObject instagram_sharepic;
    public bool open;
    public PopupError popup_error;
    public GameObject popup_internet;
    public GameObject popup_sharebonus;
    public GameObject save_sharepic;
    public Sprite[] ButtonSprites;
    public Image ShareButtonImage;
    public Camera camOV;
    Vector2 size;
    Vector2 start_size;
    GameObject trg;
    public GameObject tw_sharepic;
    public GameObject[] NeedHideObjects;
    Texture2D tex;

    private IEnumerator LoadingScreen(AsyncOperation async) {
        PhotoSelector.Instance.ProgressGameObject.SetActive(true);
        while (!async.isDone) {
            yield return 0;
        }
        PhotoSelector.Instance.ProgressGameObject.SetActive(false);
    }

    public IEnumerator ShareImage() {
        Control.PlayClick();
        // Waits one frame after the click before anything is hidden.
        yield return 0;
        
        Image[] iconsImgs = PhotoSelector.Instance.gameObject.GetComponentsInChildren<Image>();
        for (int i = 0; i < iconsImgs.Length; i++)
        {
            iconsImgs[i].enabled = false;
        }

        foreach (GameObject needHideObject in NeedHideObjects)
        {
            needHideObject.SetActive(false);    
        }
        
        var logoImage = SwapFaces.Instance.newImage.transform.FindChild("logo_share").GetComponent<Image>();
        logoImage.enabled = true;

        // ScreenshotCam gets the tapped button as its target and the grab request before its
        // camera is switched on.
        camOV.GetComponent<ScreenshotCam>().trg = trg;
        camOV.GetComponent<ScreenshotCam>().grab = true;
        
        camOV.gameObject.SetActive(true);
        // The camera stays active for exactly one frame, while the icons are hidden and the logo
        // shown, so the capture holds only the picture and logo.
        yield return 0;
        
        camOV.gameObject.SetActive(false);

        for (int i = 0; i < iconsImgs.Length; i++)
        {
            iconsImgs[i].enabled = true;
        }

        foreach (var needHideObject in NeedHideObjects)
        {
            needHideObject.SetActive(true);
        }

        logoImage.enabled = false;
    }

    public void ClickIcon(GameObject btn) {
        Control.PlayClick();
        trg = btn;
        StartCoroutine(ShareImage());
    }

    /// <summary>
    /// Opens the swapped picture in the editor to crop it, then share it to the icon's service.
    /// </summary>
    public void CropAndShare(GameObject btn) {
        EditTool.IsShare = true;
        EditTool.shareName = btn.name;
        EditTool.selectedTexture = SwapFaces.Instance._swappedSprite.texture;
        SceneManager.LoadScene("EditingScene");
    }

    public void Toggle() {
        // Resets the open height on every toggle, so any change to end_size.y is undone here.
        end_size.y = 1070f;
        Control.PlayClick();
        open = !open;
    }

    void Start() {
        start_size = back.GetComponent<RectTransform>().sizeDelta;
        size = start_size;
        end_size = size;
        end_size.y = 1070f;
    }

    void Update() {
        ShareButtonImage.sprite = open ? ButtonSprites[1] : ButtonSprites[0];

        // Static flag raised from outside this class; cleared on the same frame so the bonus popup
        // opens once per finished share.
        if (share_finished) {
            share_finished = false;
            popup_sharebonus.SetActive(true);
        }
        if (open) {
            if (!back.gameObject.activeInHierarchy) {
                back.gameObject.SetActive(true);
            }
            // Each frame closes deltaTime × 3 of the remaining gap; at 60 fps that is 5%, so going
            // from 200 toward 1070 first adds 43.5.
            size.y += (end_size.y - size.y) * Time.deltaTime * 3f;
        } else if (back.gameObject.activeInHierarchy) {
            size.y += (start_size.y - size.y) * Time.deltaTime * 3f;
            // The ease only approaches the start height, so the panel is switched off once it is
            // within 5 units of it.
            if (Mathf.Abs(start_size.y - size.y) < 5f) {
                back.gameObject.SetActive(false);
            }
        }

        if (back.gameObject.activeInHierarchy) {
            back.GetComponent<RectTransform>().sizeDelta = size;
        }
    }
}
