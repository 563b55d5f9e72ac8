/*
 * Builds in code the menu scene's cross-promotion objects for tests. These are the promotion data,
 * settings downloader and parser, texture cache, parent gate, pop-up, more-apps view with its
 * section prefabs, and the settings tray with its side bar, plus a toys manager and play button
 * when asked for. The settings text comes from the CrossPromoSettings resource, with its remote
 * prefixes rewritten to file URIs under stubs/CrossPromoServer. Launch resets process-wide statics
 * and the opened count, then starts the player or reloads "menu". The player runs Build as the
 * scene builder, which fills the public fields the tests use. Tap and AnswerGate then drive input
 * through EngineHost.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using AnimationOrTween;
using Rentaza;
using Rentaza.CrossPromo;
using UnityEngine;

/// The menu scene's cross-promotion objects, as its scene file would hold them, with the settings
/// pointed at stubs/CrossPromoServer through file URLs.
public class CrossPromoScene
{
    /// <summary>
    /// Found once per process by walking up from the test binaries' folder. If no ancestor holds
    /// stubs/CrossPromoServer, dir reaches null past the root and the loop throws.
    /// </summary>
    public static readonly string Server = FindServer();
    /// <summary>
    /// Read from the CrossPromoSettings resource at construction. Callers may replace it, or set
    /// storeSettings and withToys, before Launch, because Build reads these fields when the scene
    /// is built.
    /// </summary>
    public string settings = SettingsText("data");
    public string storeSettings;
    public bool withToys;
    public CrossPromoData data;
    public DataDownloader downloader;
    public TextureDownloader textures;
    public PopUpView popUp;
    public GameObject xButton, gateParent;
    public MoreAppsView moreApps;
    public HeroView hero;
    public MoreAppsButtonView moreAppsButton;
    public ControllerSettingsPanel tray;
    public PromoSideBar sideBar;
    public SwitchPlayButton playButton;
    public Texture2D defaultImage = new Texture2D(5, 5);

    static string FindServer()
    {
        var dir = new DirectoryInfo(AppContext.BaseDirectory);
        while (!Directory.Exists(Path.Combine(dir.FullName, "stubs", "CrossPromoServer"))) dir = dir.Parent;
        return Path.Combine(dir.FullName, "stubs", "CrossPromoServer");
    }

    /// <summary>
    /// Swaps the settings' remote data and image prefixes for file URIs into the stub server.
    /// dataFolder picks the data subfolder, while images always come from "images". The trailing
    /// "/" added before AbsoluteUri keeps the file names that follow each prefix inside that
    /// folder.
    /// </summary>
    public static string SettingsText(string dataFolder)
    {
        return Resources.Load<TextAsset>("CrossPromoSettings").text
            .Replace("https://assets.crosspromo.example/data/", new Uri(Path.Combine(Server, dataFolder) + "/").AbsoluteUri)
            .Replace("https://assets.crosspromo.example/images/", new Uri(Path.Combine(Server, "images") + "/").AbsoluteUri);
    }

    /// A fresh launch: the statics a new process would start with, then the scene.
    public CrossPromoScene Launch(int session = 1)
    {
        // DataDownloader keeps its last downloaded strings in private statics, and PopUpManager
        // remembers whether any pop-up was used. These outlive scene loads, so they are cleared
        // through reflection to match a new process.
        foreach (string name in new[] { "savedMainDataString", "savedPromotionDataString" })
            typeof(DataDownloader).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        typeof(PopUpManager).GetField("hasUsedAnyPopUp", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        // Stored as one less than the requested session: Launch(1) stores 0 and Launch(3) stores
        // 2.
        PlayerPrefs.SetInt("NumberOfTimesOpened", session - 1);
        // A later launch reloads "menu", which runs the SceneBuilder set by the first launch; that
        // builder calls Build on the instance that launched first.
        if (EngineHost.BuildList.Count > 0)
        {
            Application.LoadLevel("menu");
            EngineHost.Step();
            return this;
        }
        // On the first launch the scene is registered, Build becomes its builder, and starting the
        // player loads it.
        EngineHost.BuildList.Add("menu");
        EngineHost.SceneBuilder = name => Build();
        EngineHost.StartPlayer();
        return this;
    }

    static GameObject Child(GameObject parent, string name, float x = 0, float y = 0)
    {
        var go = new GameObject(name);
        // The parent is set first and the local position after it, so x and y are relative to the
        // parent.
        go.transform.parent = parent.transform;
        go.transform.localPosition = new Vector3(x, y, 0);
        return go;
    }

    static GameObject Button(GameObject parent, string name, float x, float y, MonoBehaviour target, string method)
    {
        GameObject go = Child(parent, name, x, y);
        // The 200x100 collider is what a Tap hits; a click then calls method on target by name
        // through the EventDelegate.
        go.AddComponent<BoxCollider>().size = new Vector3(200, 100, 1);
        go.AddComponent<UIButton>().onClick.Add(new EventDelegate(target, method));
        return go;
    }

    static PromotionData Promotion(string key, PopUpView.DisplayMode mode, Texture2D image)
    {
        // The preference key and cache file derive from key, for example "rate" and "rate.png".
        // The default info is switched on, with the buttons labelled key + "1" and key + "2".
        var p = new PromotionData { prefsKey = key, cachePath = key + ".png" };
        p.defaultInfo = new PromotionData.Info { shouldUse = true, displayMode = mode, imageTexture = image, button1Text = key + "1", button2Text = key + "2", button1URL = "https://default.example/" + key, button2URL = "https://default.example/" + key };
        return p;
    }

    void Build()
    {
        // The main camera sits at z -1 with orthographic size 1, and Tap projects world positions
        // through it.
        var camera = new GameObject("Camera");
        camera.tag = "MainCamera";
        camera.transform.position = new Vector3(0, 0, -1);
        camera.AddComponent<Camera>().orthographicSize = 1;
        var root = new GameObject("UI Root");
        root.AddComponent<UIRoot>().manualHeight = 1536;
        new GameObject("Session").AddComponent<SessionCounter>();

        GameObject promo = Child(root, "CrossPromo");
        // Four built-in promotions, each with its own display mode and the shared 5x5 default
        // image.
        data = promo.AddComponent<CrossPromoData>();
        data.rateUsPromotion = Promotion("rate", PopUpView.DisplayMode.URLAndCancel, defaultImage);
        data.upsellPromotion = Promotion("upsell", PopUpView.DisplayMode.PayAndURL, defaultImage);
        data.instantPromotion = Promotion("instant", PopUpView.DisplayMode.OneURL, defaultImage);
        data.emailPromotion = Promotion("email", PopUpView.DisplayMode.MailingList, defaultImage);
        var parser = promo.AddComponent<DataParser>();
        parser.crossPromoData = data;
        // The downloader parses the default settings text. When storeSettings is set, it also gets
        // settings for the current StoreSelection.store.
        downloader = promo.AddComponent<DataDownloader>();
        downloader.crossPromoData = data;
        downloader.dataParser = parser;
        downloader.defaultSettingsData = new TextAsset(settings);
        if (storeSettings != null)
            downloader.storesSettingsData = new List<StoreSettingsData> { new StoreSettingsData { store = StoreSelection.store, settingsData = new TextAsset(storeSettings) } };
        if (withToys)
            new GameObject("Toys").AddComponent<BRILELORManager>().enabled = false; // locked toys; not started, so it fetches no PPI list
        // The cache manager and texture downloader share the same data object, and the downloader
        // is given the cache.
        var cache = promo.AddComponent<CacheManager>();
        cache.crossPromoData = data;
        textures = promo.AddComponent<TextureDownloader>();
        textures.crossPromoData = data;
        textures.cacheManager = cache;

        // the parent gate
        gateParent = Child(root, "ParentGate");
        gateParent.AddComponent<ParentGateController>();
        var gate = new GameObject("CalculatorGate").AddComponent<CalculatorParentGateView>();
        gate.equationLabel = Child(gate.gameObject, "Equation").AddComponent<UILabel>();
        gate.solutionLabel = Child(gate.gameObject, "Solution").AddComponent<UILabel>();
        gateParent.GetComponent<ParentGateController>().parentGatePrefab = EngineHost.MakeAsset(gate.gameObject);

        // the pop-up
        GameObject pop = Child(root, "PopUp");
        popUp = pop.AddComponent<PopUpView>();
        // The two pop-up buttons sit at x ±300, y -400. The email submit shares y -400 at x 0, and
        // the X button is at (600, 400).
        popUp.button1Object = Button(pop, "Button1", -300, -400, popUp, "Button1Pressed");
        popUp.button2Object = Button(pop, "Button2", 300, -400, popUp, "Button2Pressed");
        popUp.label1 = popUp.button1Object.AddComponent<UILabel>();
        popUp.label2 = popUp.button2Object.AddComponent<UILabel>();
        popUp.emailInputObject = Child(pop, "EmailInput", 0, -250);
        popUp.emailLabel = popUp.emailInputObject.AddComponent<UILabel>();
        popUp.emailSubmitObject = Button(pop, "Submit", 0, -400, popUp, "SubmitEmail");
        xButton = Button(pop, "X", 600, 400, popUp, "PullFromXButton");
        GameObject image = Child(pop, "Image");
        popUp.imageDisplay = image.AddComponent<UITexture>();
        // Only the image is listed to be disabled when the pop-up is pulled.
        popUp.objectsToDisableOnPull = new[] { image };
        GameObject shadow = Child(root, "Shadow");
        shadow.AddComponent<UIWidget>();
        // The shadow fades alpha from 0.6 to 0 over 0.5 s.
        popUp.backgroundShadowTween = shadow.AddComponent<TweenAlpha>();
        popUp.backgroundShadowTween.from = 0.6f;
        popUp.backgroundShadowTween.to = 0f;
        popUp.backgroundShadowTween.duration = 0.5f;
        // The success and failure textures are 6x6 and 7x7, distinct from each other and from the
        // 5x5 default. The texture a display shows can therefore be told apart by its size.
        popUp.emailSuccessTexture = new Texture2D(6, 6);
        popUp.emailFailureTexture = new Texture2D(7, 7);
        Child(root, "PopUpManager").AddComponent<PopUpManager>().popUpView = popUp;

        BuildMoreApps(root);
        BuildTray(root);
        // The play button exists only with toys, like the Toys manager above.
        if (withToys) BuildPlayButton(root);
    }

    void BuildPlayButton(GameObject root)
    {
        GameObject play = Child(root, "PlayButton", 800, -600);
        play.AddComponent<AudioSource>();
        play.AddComponent<BoxCollider>();
        // The button's tween rises from y -900 to its resting y -600 and starts disabled.
        var move = play.AddComponent<TweenPosition>();
        move.from = new Vector3(800, -900, 0);
        move.to = new Vector3(800, -600, 0);
        move.enabled = false;
        playButton = play.AddComponent<SwitchPlayButton>();
        playButton.toysContent = Child(play, "Toys");
        playButton.toysContent.AddComponent<UITexture>();
        playButton.fingerContent = Child(play, "Fingers");
        playButton.fingerContent.AddComponent<UITexture>();
        playButton.currentMode = Child(play, "Current").transform;
        playButton.alternativeMode = Child(play, "Alternative").transform;
    }

    // A tile prefab: a texture with a name label below, tapped through its button.
    static GameObject Tile(string name, int width, int height)
    {
        var tile = new GameObject(name);
        var texture = tile.AddComponent<UITexture>();
        texture.width = width;
        texture.height = height;
        var actions = tile.AddComponent<ButtonActions>();
        tile.AddComponent<BoxCollider>().size = new Vector3(width, height, 1);
        tile.AddComponent<UIButton>().onClick.Add(new EventDelegate(actions, "OpenURL"));
        tile.AddComponent<UIDragScrollView>();
        // The name label sits 20 below the tile's bottom edge, so a 200-high icon has it at y
        // -120.
        Child(tile, "Name", 0, -height / 2 - 20).AddComponent<UILabel>();
        // MakeAsset turns the finished tile into an asset that the views take as their app prefab.
        return EngineHost.MakeAsset(tile);
    }

    static T Section<T>(string name, GameObject tile) where T : SectionView
    {
        var go = new GameObject(name);
        T view = go.AddComponent<T>();
        view.topBarSprite = Child(go, "TopBar", 0, 200).AddComponent<UIWidget>();
        GameObject apps = Child(go, "Apps");
        // appPrefab and appParent are set through reflection on T, so T needs public instance
        // fields with these names. GetField returns null otherwise, and SetValue then throws.
        typeof(T).GetField("appPrefab").SetValue(view, tile);
        typeof(T).GetField("appParent").SetValue(view, apps);
        return view;
    }

    void BuildMoreApps(GameObject root)
    {
        GameObject view = Child(root, "MoreApps");
        moreApps = view.AddComponent<MoreAppsView>();
        moreApps.widget = view.AddComponent<UIWidget>();
        moreApps.topBarObject = Child(view, "TopBar", 0, 700);
        moreApps.verticalScrollObject = Child(view, "Scroll");
        moreApps.verticalScrollView = moreApps.verticalScrollObject.AddComponent<UIScrollView>();
        moreApps.sectionParent = Child(moreApps.verticalScrollObject, "Sections", 0, -200);
        // Icon tiles (200x200) fill the banner-with-apps and app-list sections, and banner tiles
        // (600x400) fill both banner sections.
        GameObject icon = Tile("Icon", 200, 200), banner = Tile("Banner", 600, 400);
        var withApps = Section<BannerWithAppsSectionView>("BannerWithApps", icon);
        withApps.titleLabel = Child(withApps.gameObject, "Title", 0, 300).AddComponent<UILabel>();
        withApps.bannerDragScrollView = Child(withApps.gameObject, "Banner", 0, 300).AddComponent<UIDragScrollView>();
        moreApps.bannerWithAppsSectionPrefab = EngineHost.MakeAsset(withApps.gameObject);
        moreApps.appListSectionPrefab = EngineHost.MakeAsset(Section<AppListSectionView>("AppList", icon).gameObject);
        moreApps.squareBannerSectionPrefab = EngineHost.MakeAsset(Section<BannerSectionView>("Square", banner).gameObject);
        moreApps.rectangleBannerSectionPrefab = EngineHost.MakeAsset(Section<BannerSectionView>("Rectangle", banner).gameObject);

        // The hero sits at y 400 in the scroll object, above the sections' parent at y -200.
        GameObject heroObject = Child(moreApps.verticalScrollObject, "Hero", 0, 400);
        hero = heroObject.AddComponent<HeroView>();
        hero.appPrefab = Tile("HeroBanner", 100, 300);
        hero.appParent = heroObject;
        var manager = Child(root, "MoreAppsManager").AddComponent<MoreAppsManager>();
        manager.moreAppsView = moreApps;
        manager.heroView = hero;
        // The scroll panel goes on the same object that carries the UIScrollView.
        manager.verticalScrollPanel = moreApps.verticalScrollObject.AddComponent<UIPanel>();

        GameObject button = Child(root, "MoreAppsButton");
        moreAppsButton = button.AddComponent<MoreAppsButtonView>();
        moreAppsButton.iconTexture = Child(button, "Icon").AddComponent<UITexture>();
        moreAppsButton.backgroundTexture = button.AddComponent<UITexture>();
    }

    void BuildTray(GameObject root)
    {
        GameObject tray = Child(root, "Tray");
        tray.AddComponent<BoxCollider>();
        GameObject panel = Child(tray, "Panel");
        this.tray = panel.AddComponent<ControllerSettingsPanel>();
        // The clickable part of the settings panel is at y 700. The math container holds the
        // equation label and the entered-value label.
        this.tray.clickablePanel = Child(panel, "Clickable", 0, 700);
        this.tray.panelMathProblemContainer = Child(panel, "Math");
        this.tray.labelMathEquation = Child(this.tray.panelMathProblemContainer, "Equation").AddComponent<UILabel>();
        this.tray.labelMathEquationUserEnteredValue = Child(this.tray.panelMathProblemContainer, "Entry").AddComponent<UILabel>();
        this.tray.panelSettingsContainer = Child(panel, "Settings");

        GameObject bar = Child(root, "PromoSideBar", -700, 300);
        sideBar = bar.AddComponent<PromoSideBar>();
        var move = bar.AddComponent<TweenPosition>();
        move.duration = 0.5f;
        move.enabled = false;
        sideBar.title = Child(bar, "Title").AddComponent<UILabel>();
        sideBar.description = Child(bar, "Description").AddComponent<UILabel>();
        sideBar.outline = Child(bar, "Outline").AddComponent<UIWidget>();
        // Show enables the bar if needed and then plays its tween forward. Hide plays the tween in
        // reverse and disables the bar once the reverse ends.
        sideBar.playTweenShow = Child(root, "ShowSideBar").AddComponent<UIPlayTween>();
        sideBar.playTweenShow.tweenTarget = bar;
        sideBar.playTweenShow.ifDisabledOnPlay = EnableCondition.EnableThenPlay;
        sideBar.playTweenHide = Child(root, "HideSideBar").AddComponent<UIPlayTween>();
        sideBar.playTweenHide.tweenTarget = bar;
        sideBar.playTweenHide.playDirection = AnimationOrTween.Direction.Reverse;
        sideBar.playTweenHide.disableWhenFinished = DisableCondition.DisableAfterReverse;
    }

    /// A tap on the object's collider, through the camera.
    public static void Tap(GameObject target)
    {
        // Projects the object's world position through the main camera to screen pixels and taps
        // there; the tap lands on whatever collider is at that point.
        EngineHost.Tap(Camera.main.WorldToScreenPoint(target.transform.position));
    }

    /// The parent gate, answered right or wrong through its keypad and enter key.
    public void AnswerGate(bool right)
    {
        var gate = gateParent.GetComponentInChildren<CalculatorParentGateView>();
        // The first and third space-separated tokens are multiplied, so an equation "3 x 4" gives
        // 12, or 13 for a wrong answer.
        string[] parts = gate.equationLabel.text.Split(' ');
        int answer = int.Parse(parts[0]) * int.Parse(parts[2]) + (right ? 0 : 1);
        // Each digit is sent as a message, for example Handle1Press then Handle3Press for 13,
        // before enter submits. The Step then lets the gate react.
        foreach (char digit in answer.ToString()) gate.SendMessage("Handle" + digit + "Press");
        gate.HandleEnterPress();
        EngineHost.Step();
    }
}
