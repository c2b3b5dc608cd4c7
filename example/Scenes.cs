// The host's scene builders: each scene that the scripts load, with the GameObjects that its
// scripts read and the inspector fields set, as the Unity scenes would hold them.
using System;
using System.Collections.Generic;
using System.Linq;
using Bonus;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds each scene the host can load out of plain GameObjects and fills the inspector fields that
/// the app's scripts read. Objects that a screen opens later are created inactive.
/// </summary>
public static class Scenes
{
    /// <summary>The photo that the next EditingScene (or EditToolForShare scene) opens as its test photo.</summary>
    public static Texture2D testPhoto;

    /// <summary>
    /// Host.Start registers these names with the engine, and each one has a case in Build.
    /// </summary>
    public static readonly string[] Names = { "Splash", "2DFaceSwapper", "EditingScene", "SwapFaceSceneLoader", "EditToolForShare", "ExampleVoiceRepeaterSprite" };

    /// <summary>
    /// For a name it does not know, Build creates nothing and returns false.
    /// </summary>
    public static bool Build(string name)
    {
        switch (name)
        {
            case "Splash": Splash(); return true;
            case "2DFaceSwapper": FaceSwapper(); return true;
            case "EditingScene": Editing(false); return true;
            case "EditToolForShare": Editing(true); return true;
            // This scene holds a single object carrying the scene loader component.
            case "SwapFaceSceneLoader": Add<SwapFaceSceneLoader>(Obj("SceneLoader")); return true;
            case "ExampleVoiceRepeaterSprite": VoiceSprite(); return true;
        }
        return false;
    }

    // Helpers: a GameObject, a UI object with a size, a component.
    static GameObject Obj(string name, Transform parent = null, bool active = true)
    {
        var go = new GameObject(name);
        // SetParent with worldPositionStays false keeps the zero local position, so a child sits
        // on its parent's origin. A null parent leaves the object at the root.
        if (parent != null) go.transform.SetParent(parent, false);
        // Active state is fixed at creation; the builders add components afterwards.
        go.SetActive(active);
        return go;
    }

    static RectTransform UI(string name, Transform parent, float w = 100, float h = 100, bool active = true)
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        go.SetActive(active);
        var rt = (RectTransform)go.transform;
        // A new RectTransform's anchors both sit at the centre, so sizeDelta is its size. For
        // example, Label makes a 300 by 80 rect.
        rt.sizeDelta = new Vector2(w, h);
        return rt;
    }

    static T Add<T>(GameObject go) where T : Component => go.AddComponent<T>();
    /// <summary>
    /// This overload adds a component to the object that carries another one, so builders can chain
    /// from an Image or RectTransform.
    /// </summary>
    static T Add<T>(Component c) where T : Component => c.gameObject.AddComponent<T>();
    /// <summary>
    /// Images start 100 by 100, and labels from Label start 300 by 80.
    /// </summary>
    static Image Img(string name, Transform parent, bool active = true) => Add<Image>(UI(name, parent, 100, 100, active));
    static Text Label(string name, Transform parent, bool active = true) => Add<Text>(UI(name, parent, 300, 80, active));

    /// <summary>Missing art is a blank placeholder.</summary>
    static Sprite Art(string name)
    {
        // A blank 4x4 texture with a centred pivot. Only the name set next tells these sprites
        // apart.
        var s = Sprite.Create(new Texture2D(4, 4), new UnityEngine.Rect(0, 0, 4, 4), Vector2.one / 2);
        s.name = name;
        return s;
    }

    /// <summary>
    /// A clip with nothing set but its name.
    /// </summary>
    static AudioClip Sound(string name) => new AudioClip { name = name };

    /// <summary>The main camera (at the origin, orthographic) with its AudioSource and Control.</summary>
    static Camera MainCamera()
    {
        var go = Obj("Main Camera");
        // The MainCamera tag is what Camera.main looks for.
        go.tag = "MainCamera";
        var cam = Add<Camera>(go);
        Add<AudioSource>(go);
        var control = Add<Control>(go);
        // Control gets four named clips: click, burn, break and explosion.
        control.sfx_click = Sound("click");
        control.sfx_burn = Sound("burn");
        control.sfx_break = Sound("break");
        control.sfx_explosion = Sound("explosion");
        return cam;
    }

    /// <summary>A 1080x1920 canvas scaled so that one canvas unit is one screen pixel from the centre.</summary>
    static RectTransform Canvas()
    {
        var canvas = UI("Canvas", null, 1080, 1920);
        // 2 * 5 is the world height shown by an orthographic camera of size 5, and MainCamera
        // leaves the size at that default. Screen.height canvas units then span that height; a
        // 1920-pixel-high screen, for example, gives a scale of 10/1920 ≈ 0.0052.
        canvas.localScale = Vector3.one * (2f * 5f / Screen.height);
        return canvas;
    }

    static void Splash()
    {
        MainCamera();
        var canvas = Canvas();
        var splash = Add<SplashPage>(Obj("SplashPage"));
        // The loading indicator starts hidden, with a spinner on it.
        splash.LoadingGameObject = UI("Loading", canvas, 100, 100, false).gameObject;
        Add<Spinner>(splash.LoadingGameObject);
        // The low-RAM popup is an 800 by 400 panel, created inactive.
        splash.lowRamPopup = Add<LowRamPopup>(UI("LowRamPopup", canvas, 800, 400, false)).gameObject;
        // The start button is created inactive and handed to SplashPage in activateAfter.
        splash.activateAfter = new[] { Add<Button>(Img("StartButton", canvas, false)).gameObject };
        Add<DlibLoader>(Obj("DlibLoader"));
        Add<ShowAdmob>(Obj("ShowAdmob"));
        Add<UnityAd>(Obj("UnityAd"));
        var payment = Add<GooglePaymentManager>(Obj("GooglePaymentManager"));
        // Both payment managers sit on the same GameObject.
        Add<iOSPaymentManager>(payment);
    }

    static void FaceSwapper()
    {
        var camera = MainCamera();
        var canvas = Canvas();
        Add<ShopManager>(Obj("ShopManager"));
        // A 300 by 80 text that no field here holds; code reaches it by its name.
        Label("LolsText", canvas);
        Add<SpeedDrop>(Obj("SpeedDrop"));
        Add<MenuControl>(Obj("MenuControl"));
        Add<Downloader>(Obj("Downloader"));
        Add<CustomAdvert>(Obj("CustomAdvert"));
        Add<DailyLol>(Obj("DailyLol"));
        var loader = Add<ImageLoader>(Obj("ImageLoader"));
        // The ImageLoader's processing indicator starts hidden, with a spinner.
        loader.processing = UI("Processing", canvas, 100, 100, false).gameObject;
        Add<Spinner>(loader.processing);

        // The photo menu and the popups that it opens.
        var menu = Add<PhotoSelector>(UI("PhotoSelector", canvas, 1080, 1920));
        // PhotoSelector.Start reopens PhotoMenu when clickMenuButton is set. It opens
        // RecentPhotos, created inactive here, when NeedImageLoader is set.
        menu.photoSelector = Img("PhotoMenu", menu.transform).gameObject;
        menu.imageLoader = Img("RecentPhotos", menu.transform, false).gameObject;
        // The popups hang from the canvas, not from the menu, so closing the menu leaves them as
        // they are.
        menu.NoFaceDetection = Img("NoFaceDetection", canvas, false).gameObject;
        menu.OneFaceDetection = Img("OneFaceDetection", canvas, false).gameObject;
        menu.ProgressGameObject = Img("Progress", canvas, false).gameObject;
        menu.ProgressGameObjectBlack = Img("ProgressBlack", canvas, false).gameObject;
        // PhotoSelector.Start opens SavePopup when IsSavePopup is set.
        menu.SavePopup = Img("SavePopup", canvas, false).gameObject;
        menu.rewardPopup = Img("RewardPopup", canvas, false).gameObject;
        // The reward text sits inside the reward popup and shows with it.
        menu.rewardPopupText = Label("RewardText", menu.rewardPopup.transform);
        menu.CancelAdsPopup = Img("CancelAdsPopup", canvas, false).gameObject;
        // AdVisibleController sits on the cancel-ads popup itself.
        Add<AdVisibleController>(menu.CancelAdsPopup);
        var rate = Add<PopupRate>(Img("RatePopup", canvas, false));
        // Five star images, Star1 to Star5, children of the rate popup.
        rate.stars = Enumerable.Range(1, 5).Select(i => Img("Star" + i, rate.transform)).ToArray();
        menu.RateMePopup = rate.gameObject;
        menu.shopPopup = Shop(canvas).gameObject;

        // The photo, the swap and its effects.
        var photo = Obj("StonePhoto");
        Add<MeshRenderer>(photo).sharedMaterial = Resources.Load<Material>("Material/StoneCrush_Main");
        var sort = Add<ForceSortLayer>(photo);
        // The photo draws on sort layer "Photo" with order 1.
        sort.sortLayer = "Photo";
        sort.layerorder = 1;
        var anim = Add<AnimController>(photo);
        // The Burn and Glass animators start inactive, while Wall starts active; all three sit
        // under the photo.
        anim.BurnAnimator = Add<Animator>(Obj("Burn", photo.transform, false));
        anim.GlassAnimator = Add<Animator>(Obj("Glass", photo.transform, false));
        anim.WallAnimator = Add<Animator>(Obj("Wall", photo.transform));
        // The shatter object starts hidden and has its own MeshRenderer.
        anim.StonePhotoShatter = Obj("StonePhotoShatter", photo.transform, false);
        Add<MeshRenderer>(anim.StonePhotoShatter);
        anim.Lightning = Add<ParticleSystem>(Obj("Lightning", photo.transform));
        anim.Explosion = Add<ParticleSystem>(Obj("Explosion", photo.transform));
        // Descaler sits on the explosion's object.
        Add<Descaler>(anim.Explosion);
        var swapGo = Obj("SwapFaces");
        var swap = Add<SwapFaces>(swapGo);
        // SwapFaces and ShakingLogic share one object.
        Add<ShakingLogic>(swapGo);
        swap.swapObject = photo.transform;
        swap.canvasRect = canvas;
        // The swap animation object has no parent and starts inactive.
        swap.swapAnimator = Add<Animator>(Obj("SwapAnimation", null, false));
        swap.fog = Add<ParticleSystem>(Obj("Fog"));
        Add<AutoResizer>(swap.fog);
        var fogLock = Add<ModelLock>(swap.fog);
        fogLock.target = photo;
        // Through ModelLock the fog follows the photo, one unit up.
        fogLock.offset = Vector3.up;
        // NewImage starts at 100 by 100, and PhotoSelector.Start resizes it to 870 high when
        // showing a result. PutTalkingFace takes its height over the picture's height as canvas
        // units per pixel; a 1000-pixel-high picture shown 870 high gives 0.87.
        swap.newImage = Img("NewImage", canvas);
        // The logo child stays active, but its Image is disabled, so it draws nothing.
        Img("logo_share", swap.newImage.transform).enabled = false;
        swap.ShuffleButton = Add<Button>(Img("ShuffleButton", canvas)).gameObject;
        swap.tryWithNewOne = Img("TryWithNewOne", canvas, false).gameObject;
        swap.loadingLibPopup = Img("LoadingLibPopup", canvas, false).gameObject;
        swap.savedText = Label("SavedText", canvas).gameObject;
        // A zero scale keeps SavedText active yet invisible.
        swap.savedText.transform.localScale = Vector3.zero;

        // The share panel on the save button, the screenshot camera and the popups around it.
        var share = Add<ShareMenu>(Img("SaveButton", canvas, false));
        // The save button is the ShareMenu object itself. PhotoSelector.Start activates it through
        // saveB when a result is shown.
        swap.saveB = share.gameObject;
        // The 1080 by 200 share panel starts hidden inside the save button.
        share.back = UI("ShareBack", share.transform, 1080, 200, false);
        // Five share buttons, one per icon name.
        foreach (var icon in new[] { "btn_facebook", "btn_twitter", "btn_instagram", "btn_save", "btn_more" })
            Add<Button>(Img(icon, share.back));
        // Two sprites, closed then open, for the save button's own Image.
        share.ButtonSprites = new[] { Art("share_closed"), Art("share_open") };
        share.ShareButtonImage = share.GetComponent<Image>();
        share.popup_sharebonus = Img("ShareBonusPopup", canvas, false).gameObject;
        share.popup_internet = Img("NoInternetPopup", canvas, false).gameObject;
        var error = Add<PopupError>(Img("ErrorPopup", canvas, false));
        error.tx = Label("ErrorText", error.transform);
        share.popup_error = error;
        // Of the objects built here, only the shuffle button is listed to hide.
        share.NeedHideObjects = new[] { swap.ShuffleButton };
        var camOV = Obj("camOV", null, false);
        share.camOV = Add<Camera>(camOV);
        // The screenshot camera starts inactive. Its render texture is 540 by 960, half the 1080
        // by 1920 canvas, with a 24-bit depth buffer.
        Add<ScreenshotCam>(camOV).rTex = new RenderTexture(540, 960, 24);
        var progress = Add<ProgressMonitor>(Obj("ProgressMonitor"));
        progress.progress = Img("ShareProgress", canvas, false).gameObject;

        // Online pictures: star of the day and the web search.
        var star = Add<StarDay>(UI("StarDay", canvas, 1080, 600));
        star.btn_starday = Img("btn_starday", star.transform);
        star.ImagesContent = UI("ImagesContent", star.transform, 1080, 200);
        // Six thumbnail buttons, Thumb0 to Thumb5, under the star-of-the-day content.
        for (int i = 0; i < 6; i++) Add<Button>(Img("Thumb" + i, star.ImagesContent));
        star.selectedImage = Img("StarSelected", star.transform);
        var web = Add<WebSearch>(UI("WebSearch", canvas, 1080, 1920));
        web.canvasRect = canvas;
        web.successfulText = UI("SuccessfulText", web.transform);
        web.grid = Add<GridLayoutGroup>(UI("Grid", web.transform, 1080, 1200));
        web.inputText = Add<InputField>(UI("SearchInput", web.transform, 800, 100));
        web.nextB = Img("NextButton", web.transform, false).gameObject;
        web.previousB = Img("PreviousButton", web.transform, false).gameObject;
        web.selectedImage = Img("SelectedWebImage", web.transform, false).gameObject;
        // The preview and a close button live inside the hidden selected-image panel.
        web.ImagePreview = Img("ImagePreview", web.selectedImage.transform);
        Add<Button>(Img("CloseButton", web.selectedImage.transform));
        web.addMenu2 = UI("AddMenu2", web.transform).gameObject;
        web.WebImages = new List<Image>();
        for (int i = 0; i < 7; i++)
        {
            // Seven result slots, WebImage0 to WebImage6, go into WebImages in order. Each has its
            // Image disabled and a disabled Progress image inside.
            var image = Img("WebImage" + i, web.grid.transform);
            image.enabled = false;
            Img("Progress", image.transform).enabled = false;
            web.WebImages.Add(image);
        }
        web.AcceptButton = Img("AcceptButton", web.transform, false).gameObject;
        web.WaitTextGameObject = Label("WaitText", web.transform, false).gameObject;
        // The progress monitor watches two objects: the image loader's processing indicator and
        // the web search's wait text.
        progress.monitors = new[] { loader.processing, web.WaitTextGameObject };

        // The seven-day calendar, hidden until opened.
        var calendar = Obj("DailyBonus", null, false);
        var bonus = Add<MenuDailyBonus>(calendar);
        // Each of the four arrays holds seven entries, one per day, filled at the same index
        // below.
        bonus.days_texts = new TextMesh[7];
        bonus.prize_texts = new TextMesh[7];
        bonus.gems_coins = new SpriteRenderer[7];
        bonus.bg_sprites = new SpriteRenderer[7];
        for (int i = 0; i < 7; i++)
        {
            // Day1 to Day7 each carry a background sprite, a day text, a prize text and a prize
            // sprite.
            var day = Obj("Day" + (i + 1), calendar.transform);
            bonus.bg_sprites[i] = Add<SpriteRenderer>(day);
            bonus.days_texts[i] = Add<TextMesh>(Obj("DayText", day.transform));
            bonus.prize_texts[i] = Add<TextMesh>(Obj("PrizeText", day.transform));
            bonus.gems_coins[i] = Add<SpriteRenderer>(Obj("Prize", day.transform));
        }
        bonus.current_daily_spr = Art("current_day");
        bonus.future_daily_spr = Art("future_day");
        bonus.got_daily_bg_spr = Art("got_day_bg");
        bonus.got_daily_spr = Art("got_day");
        // The current day's colour is opaque (255, 200, 0).
        bonus.current_day_color = new Color32(255, 200, 0, 255);
        bonus.get_prize_button = Obj("GetPrizeButton", calendar.transform);
        bonus.reward = Obj("Reward", calendar.transform, false);
        // The calendar's main object is the photo menu itself.
        bonus.main = menu.photoSelector;

        // The talking face, hidden until a swap puts it on.
        var talking = UI("TalkingFace", canvas, 100, 100, false).gameObject;
        // VoiceRepeater, AudioSource, FaceRotator and the mouth sync share one hidden object.
        // PutTalkingFace activates it, and ClearRepeater hides it again.
        Add<VoiceRepeater>(talking);
        Add<AudioSource>(talking);
        Add<FaceRotator>(talking);
        var face = Add<VoiceMouthCropFaceSync>(talking);
        menu.talkingFace = face;
        // PutTalkingFace sets this image's sprite, size and position to the cut-out mouth.
        face.mainImg = Img("Mouth", talking.transform);
        face.animSprites = new[] { Art("bubble1"), Art("bubble2") };
        var prefabs = Obj("Prefabs", null, false);
        // The bubble template lives under an inactive Prefabs object, so the template itself is
        // not active in the hierarchy.
        var bubble = UI("Bubble", prefabs.transform);
        Add<BubbleWrapper>(bubble);
        Add<Image>(bubble);
        face.animBubblePref = bubble.gameObject;
        Img("statusSpot", canvas);
    }

    /// <summary>The shop popup: the Android prices, the VIP button and the status popup.</summary>
    static PopupShop Shop(Transform canvas)
    {
        // The shop popup starts hidden on the canvas.
        var shop = Add<PopupShop>(Img("ShopPopup", canvas, false));
        // Both the Android and iOS panels are created active, but only the Android one gets prices
        // and buttons.
        shop.androidVersion = UI("AndroidVersion", shop.transform).gameObject;
        shop.iosVersion = UI("IOSVersion", shop.transform).gameObject;
        // Six price labels under the Android panel.
        foreach (var price in new[] { "Text_vip_lols", "Text_del_lols", "Text_50_lols", "Text_120_lols", "Text_500_lols", "Text_1000_lols" })
            Label(price, shop.androidVersion.transform);
        Add<Button>(Img("DeleteAllAds_Btn", shop.androidVersion.transform));
        // The delete-ads button above is held by no field; only the VIP button is.
        shop.vipButton = Add<Button>(Img("VipButton", shop.androidVersion.transform));
        // The status popup starts hidden, with its own text and close button inside.
        shop.statusPopup = Img("StatusPopup", shop.transform, false).gameObject;
        Add<StatusPopup>(shop.statusPopup);
        shop.statusPopupLbl = Label("StatusText", shop.statusPopup.transform);
        shop.statusPopupBtn = Img("StatusClose", shop.statusPopup.transform).gameObject;
        return shop;
    }

    /// <summary>The editing screen; the older EditToolForShare gets the same objects.</summary>
    static void Editing(bool older)
    {
        var camera = MainCamera();
        var canvas = Canvas();
        var editImage = Img("editImage", canvas);
        var mask = Img("maskRect", editImage.transform, false).rectTransform; // shown with the edit panel
        var maskChild = Img("maskChildRect", mask).rectTransform;
        var border = UI("borderRect", canvas);
        var panel = UI("EditPanel", canvas, 1080, 300);
        // Four edit elements inside a hidden 1080 by 300 rect on the panel.
        var elements = UI("editElementsRect", panel, 1080, 300, false);
        for (int i = 0; i < 4; i++) Img("EditElement" + i, elements);
        var pointsParent = UI("Points", canvas, 1080, 1920);
        // Four 60 by 60 points named "1" to "4" on a parent that covers the whole canvas.
        var points = Enumerable.Range(1, 4).Select(i => UI(i.ToString(), pointsParent, 60, 60)).ToArray();
        var loadingText = Label("LoadingText", canvas, false).gameObject;
        var cancel = Img("CancelButton", canvas, false).gameObject;
        var loadingScreen = Img("LoadingScreen", canvas, false).gameObject;
        Add<Spinner>(loadingScreen);
        var photo = testPhoto;
        // The test photo is used once. A later editing scene built without a new photo command
        // gets none, and its isTest is false.
        testPhoto = null;
        if (older)
        {
            // The older script mixes world and canvas positions: its canvas is at world scale, one unit a pixel.
            camera.orthographicSize = Screen.height / 2f; canvas.localScale = Vector3.one;
            var tool = Add<EditToolForShare>(Obj("EditTool"));
            tool.editImage = editImage; tool.maskRect = mask; tool.maskChildRect = maskChild; tool.borderRect = border;
            // Points2 is an empty array for this tool.
            tool.editElementsRect = elements; tool.canvasRect = canvas; tool.Points = points; tool.Points2 = new RectTransform[0];
            tool.loadingText = loadingText; tool.cancelB = cancel; tool.loadingScreen = loadingScreen;
            // isTest is true exactly when a photo was waiting.
            tool.isTest = photo != null; tool.testTexture = photo;
            return;
        }
        var edit = Add<EditTool>(Obj("EditTool"));
        edit.editImage = editImage; edit.maskRect = mask; edit.maskChildRect = maskChild; edit.borderRect = border;
        edit.editElementsRect = elements; edit.canvasRect = canvas; edit.Points = points; edit.Points2 = new RectTransform[0];
        edit.loadingText = loadingText; edit.cancelB = cancel; edit.loadingScreen = loadingScreen;
        edit.isTest = photo != null; edit.testTexture = photo;
        // The newer EditTool also gets the points parent, the edit button with closed and open
        // sprites, a hidden back-to-share button and a debug text.
        edit.PointsGameObject = pointsParent.gameObject;
        edit.EditBImage = Img("EditButton", canvas);
        edit.EditBSprites = new[] { Art("edit_closed"), Art("edit_open") };
        edit.BackShareButton = Img("BackShareButton", canvas, false).gameObject;
        edit.DebugText = Label("DebugText", canvas);
    }

    static void VoiceSprite()
    {
        MainCamera();
        var go = Obj("VoiceSprite");
        Add<VoiceRepeater>(go);
        Add<AudioSource>(go);
        var sample = Add<ExampleVoiceRepeaterSprite>(go);
        // Four mouth sprites, mouth0 to mouth3.
        sample.sprites = Enumerable.Range(0, 4).Select(i => Art("mouth" + i)).ToArray();
        sample.sRender = Add<SpriteRenderer>(Obj("Face"));
        sample.hear = Obj("Hear");
        Add<MeshRenderer>(sample.hear);
        // Two plain objects, listening then talking, given as debugTxt.
        sample.debugTxt = new[] { Obj("ListeningText"), Obj("TalkingText") };
    }
}
