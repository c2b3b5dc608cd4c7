/*
 * Shows a downloadable gallery of star images. Start requests a JSON list through Downloader;
 * Update parses it once when ready, builds one entry per item with a thumbnail URL and a picture
 * URL (the medium one on devices under 600 MB of memory) and starts each thumbnail download.
 * Update then fills the ImagesContent buttons with finished thumbnails and hides surplus buttons.
 * SetImage downloads the full picture of the selection and sets trytoset; Update waits for that
 * sprite, stores it in the static img and calls ImageLoader.LoadStarDayImage.
 */
using UnityEngine;
using UnityEngine.UI;
using MiniJSON;
using System.Collections.Generic;

public class StarDay : MonoBehaviour {
    private class Img {
        public string pic, thumb;

        public Downloader.Pipe p_pic, p_thumb;
    }

    private Downloader.Pipe p_json;
    public static Sprite img;

    List<Img> images;
    public Image btn_starday;
    public Transform ImagesContent;
    public Image selectedImage;

    int selected;
    int trytoset;

    // Use this for initialization
    void Start() {
        p_json = Downloader.instance.Download("http://swapface.example/getStarDayImage.php", "starday.txt", true);
        btn_starday.gameObject.SetActive(false);
        img = null;
        images = new List<Img>();
        // -1 means no full picture is being waited for.
        trytoset = -1;        
    }
    
    public void SetImage() {
        Control.PlayClick();
        // With no list loaded yet, nothing is downloaded and the processing indicator stays off.
        if (images.Count <= 0) {
            return;
        }
        ImageLoader.Instance.processing.SetActive(true);
        Img im = images[selected];
        // The cache file name comes from the URL's hash, so each picture URL gets its own file.
        im.p_pic = Downloader.instance.Download(im.pic, "pic" + im.pic.GetHashCode() + ".jpg", false);
        trytoset = selected;
    }

    public void NextImage() {
        if (images.Count <= 0) {
            return;
        }
       
        // Wraps forward: with 5 images, 4 becomes 0.
        selected = (selected + 1) % images.Count;
    }

    public void PrevImage() {
        if (images.Count <= 0) {
            return;
        }
        // Adding Count keeps the remainder non-negative: with 5 images, 0 becomes (−1 + 5) % 5 =
        // 4.
        selected = ((selected - 1) + images.Count) % images.Count;
    }

    // Update is called once per frame
    void Update() {
        
        if (p_json != null && p_json.ready) {
            
            // A failed, empty or under-5-character response adds no images.
            if (p_json.error != null || p_json.outputText == null || p_json.outputText.Length < 5) {
                
            } else {
                Debug.Log(p_json.outputText);
                var a = Json.Deserialize(p_json.outputText) as Dictionary<string, object>;
                // Entries are read only when the status field equals OK.
                if (a["status"].Equals("OK")) {
                    var list = a["data"] as List<object>;
                    for (int i = 0; i < list.Count; i++) {
                        var el = list[i] as Dictionary<string, object>;
                        Img im = new Img();
                        im.thumb = el["little_image_url"].ToString();

                        if (SystemInfo.systemMemorySize < 600)
                        {
                            im.pic = el["medium_image_url"].ToString();
                        }
                        else
                        {
                            im.pic = el["normal_image_url"].ToString();
                        }
                        

                        im.p_thumb = Downloader.instance.Download(im.thumb, "thumb" + im.thumb.GetHashCode() + ".jpg", false);
                        images.Add(im);
                    }
                }
            }
            // Cleared in every case so the response is handled once.
            p_json = null;
        }
        // Checked each frame until the selected picture's sprite arrives.
        if (trytoset >= 0 && images[trytoset].p_pic.outputSprite != null) {
            img = images[trytoset].p_pic.outputSprite;
            trytoset = -1;
            ImageLoader.Instance.LoadStarDayImage();            
        }
        for (int i = 0; i < ImagesContent.childCount; i++) {
            Image btnimg = ImagesContent.GetChild(i).GetComponent<Image>();
            // Buttons beyond the image count are hidden; one image per child button in order.
            btnimg.gameObject.SetActive(i < images.Count);
            // The sprite is assigned only when it differs, so unchanged thumbnails are not reset
            // every frame.
            if (images.Count > i && images[i].p_thumb.outputSprite != null && btnimg.sprite != images[i].p_thumb.outputSprite) {
                btnimg.sprite = images[i].p_thumb.outputSprite;
                // The first thumbnail becomes the preview only while the preview is still empty.
                if (i == 0 && selectedImage.sprite == null) {
                    selectedImage.sprite = images[i].p_thumb.outputSprite;
                    selected = 0;
                }
            }
        }
    }

    public void SelectImage(int index) {
        Control.PlayClick();
        selected = index;
        selectedImage.sprite = images[index].p_thumb.outputSprite;
    }
}
