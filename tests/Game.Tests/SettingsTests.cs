using System.IO;
using Rentaza;
using Rentaza.CrossPromo;
using UnityEngine;
using Xunit;

/// The settings tray as its scene holds it: the tray tab, the math gate's keypad, the settings
/// toggles and buttons, the popup, the web view and the audio manager.
public class SettingsTests : EngineTest
{
    Camera cam;
    int slots;
    ControllerSettingsPanel tray;
    GameObject[] keys = new GameObject[10];
    GameObject enter;
    ControllerPopup popup;
    ControllerWebView web;
    int opened, closed;

    static GameObject Go(string name, GameObject parent = null)
    {
        GameObject go = new GameObject(name);
        if (parent != null) go.transform.parent = parent.transform;
        return go;
    }

    static T Add<T>(string name, GameObject parent = null) where T : Component { return Go(name, parent).AddComponent<T>(); }

    GameObject Place(string name, GameObject parent)
    {
        GameObject b = Go(name, parent);
        b.transform.position = new Vector3(slots % 10 * 1.2f - 5.4f, 4f - slots / 10 * 1.2f, 0);
        slots++;
        b.AddComponent<BoxCollider>();
        return b;
    }

    GameObject Button(MonoBehaviour target, string method, GameObject parent = null)
    {
        GameObject b = Place(method, parent);
        b.AddComponent<UIButton>().onClick.Add(new EventDelegate(target, method));
        return b;
    }

    UIToggle Toggle(string method, GameObject parent)
    {
        UIToggle t = Place(method, parent).AddComponent<UIToggle>();
        t.onChange.Add(new EventDelegate(tray, method));
        return t;
    }

    static string Page(string text)
    {
        string file = Path.Combine(Path.GetTempPath(), "settings-test-page.html");
        File.WriteAllText(file, text);
        return new System.Uri(file).AbsoluteUri;
    }

    void Click(GameObject b) { EngineHost.Tap(cam.WorldToScreenPoint(b.transform.position)); }

    void Scene()
    {
        cam = Add<Camera>("camera");
        cam.transform.position = new Vector3(0, 0, -10);
        Add<AudioManager>("audio");
        popup = Add<ControllerPopup>("popup");
        popup.mainPanelGO = Go("popup panel", popup.gameObject);
        popup.labelBody = Add<UILabel>("body", popup.mainPanelGO);
        popup.panelBG = Add<UIWidget>("bg", popup.mainPanelGO);
        popup.closeButtonGO = Button(popup, "Close", popup.mainPanelGO);
        popup.okButtonGO = Button(popup, "Confirm", popup.mainPanelGO);
        web = Add<ControllerWebView>("web view");
        web.mainPanelGO = Go("web panel", web.gameObject);
        web.headerLabel = Add<UILabel>("header", web.mainPanelGO);
    }

    void BuildTray()
    {
        EngineHost.Build(() =>
        {
            Scene();
            GameObject root = Go("tray root");
            root.transform.position = new Vector3(0, 0, 50);
            root.AddComponent<BoxCollider>();
            tray = Add<ControllerSettingsPanel>("tray", root);
            tray.errorSFX = AudioClip.Create("error", 4410, 1, 44100, false);
            tray.panelMathProblemContainer = Go("math", tray.gameObject);
            tray.panelSettingsContainer = Go("settings", tray.gameObject);
            tray.labelMathEquation = Add<UILabel>("equation", tray.panelMathProblemContainer);
            tray.labelMathEquationUserEnteredValue = Add<UILabel>("entered", tray.panelMathProblemContainer);
            tray.clickablePanel = Button(tray, "HandlePanelOpenCloseButtonOnPress", tray.gameObject);
            for (int i = 0; i < 10; i++) keys[i] = Button(tray, "HandleCalculator" + i + "Press", tray.panelMathProblemContainer);
            enter = Button(tray, "HandleCalculatorEnterPress", tray.panelMathProblemContainer);
            tray.toggleSFX = Toggle("HandleSFXTogglePress", tray.panelSettingsContainer);
            tray.toggleMusic = Toggle("HandleMusicTogglePress", tray.panelSettingsContainer);
            tray.toggleVoiceOver = Toggle("HandleVoiceOverTogglePress", tray.panelSettingsContainer);
            tray.OnTrayOpen += () => opened++;
            tray.OnTrayClose += () => closed++;
        });
        EngineHost.Step();
    }

    string Entered { get { return tray.labelMathEquationUserEnteredValue.text; } }

    void Answer(string equation, int offset = 0)
    {
        string[] p = equation.Split(" x ");
        foreach (char c in (int.Parse(p[0]) * int.Parse(p[1].TrimEnd(' ', '=')) + offset).ToString()) Click(keys[c - '0']);
        Click(enter);
    }

    void OpenSettings()
    {
        Click(tray.clickablePanel);
        Answer(tray.labelMathEquation.text);
    }

    [Fact]
    public void TrayOpensOnTheMathGateAndTheRightProductOpensTheSettings()
    {
        BuildTray();
        Click(tray.clickablePanel);
        Assert.True(tray.settingsPanelIsOpen);
        Assert.Equal(1, opened);
        Assert.Matches("^[2-5] x [2-5]$", tray.labelMathEquation.text);
        Assert.False(tray.panelSettingsContainer.activeSelf);
        Assert.True(Printed("[analytics] event Menu OpenCalculator"));

        Answer(tray.labelMathEquation.text, 1);
        Assert.True(Printed("play error"));
        Assert.Equal("", Entered);
        Assert.False(tray.panelSettingsContainer.activeSelf);

        Answer(tray.labelMathEquation.text);
        Assert.True(tray.panelSettingsContainer.activeSelf);
        Assert.False(tray.panelMathProblemContainer.activeSelf);
        Assert.True(Printed("[analytics] event Menu ReachSettings"));

        Click(tray.clickablePanel);
        Assert.False(tray.settingsPanelIsOpen);
        Assert.Equal(1, closed);
    }

    [Fact]
    public void KeypadTakesTwoDigitsAndEveryProductIsTwoDigitsLong()
    {
        BuildTray();
        Click(tray.clickablePanel);
        Click(keys[1]); Click(keys[2]); Click(keys[3]);
        Assert.Equal("12", Entered);
        for (int i = 0; i < 40; i++)
        {
            Click(enter);
            string[] p = tray.labelMathEquation.text.Split(" x ");
            Assert.InRange(int.Parse(p[0]) * int.Parse(p[1]), 8, 25);
        }
    }

    [Fact]
    public void AskedLinkClosesTheTrayAndOpensTheLearnMorePageAfterTheRightAnswer()
    {
        BuildTray();
        tray.RemoteToggleSettingsPanel();
        Assert.True(tray.settingsPanelIsOpen);
        Answer(tray.labelMathEquation.text);
        Assert.False(tray.settingsPanelIsOpen);
        Assert.Equal(1, closed);
        Assert.False(tray.linkAsked);
        EngineHost.Run(0.7f);
        Assert.True(Printed("[web] load " + RentazaConstants.instance.moreInfoURL));
        Assert.Equal(0f, Time.timeScale);
    }

    [Fact]
    public void TogglesWriteTheSettingsAndAudioSourcesFollowThem()
    {
        BuildTray();
        AudioSource sfx = null, music = null;
        EngineHost.Build(() =>
        {
            sfx = Add<AudioSourceType>("sfx").GetComponent<AudioSource>();
            AudioSourceType m = Add<AudioSourceType>("music");
            m.audioType = AudioType.Music;
            music = m.GetComponent<AudioSource>();
        });
        tray.toggleSFX.value = false;
        Assert.True(UserSettings.sfxEnabled);

        OpenSettings();
        Assert.True(tray.toggleSFX.value);
        Click(tray.toggleSFX.gameObject);
        Click(tray.toggleMusic.gameObject);
        Assert.False(UserSettings.sfxEnabled);
        Assert.False(UserSettings.musicEnabled);
        Assert.True(UserSettings.voiceOverEnabled);
        Assert.Equal(0, PlayerPrefs.GetInt("UserSettings.sfxEnabled", 1));
        Assert.False(sfx.enabled);
        Assert.False(music.enabled);

        Click(tray.toggleMusic.gameObject);
        Assert.True(music.enabled);
        Assert.False(sfx.enabled);
    }

    [Fact]
    public void SettingsButtonsOpenTheirPagesAndShowThePopupOffline()
    {
        BuildTray();
        ControllerCreditsPanel credits = null;
        GameObject moreApps = null, rate = null, facebook = null, mail = null, learn = null, creditsButton = null;
        EngineHost.Build(() =>
        {
            Add<CrossPromoData>("cross promo");
            credits = Add<ControllerCreditsPanel>("credits");
            credits.mainPanelGO = Go("credits panel", credits.gameObject);
            credits.popupGO = Go("credits popup", credits.mainPanelGO);
            credits.popupGO.transform.localScale = Vector3.one * 2;
            GameObject s = tray.panelSettingsContainer;
            moreApps = Button(tray, "OpenMoreAppsSection", s);
            learn = Button(tray, "HandleLearnMoreButtonPress", s);
            rate = Button(tray, "ShowAppStorePage", s);
            facebook = Button(tray, "HandleFacebookButtonPress", s);
            mail = Button(tray, "HandleEmailButtonPress", s);
            creditsButton = Button(tray, "HandleCreditsButtonPress", s);
            Button(credits, "Hide", credits.mainPanelGO);
        });
        EngineHost.Step();
        Assert.False(credits.mainPanelGO.activeSelf);
        OpenSettings();

        Click(moreApps);
        Assert.True(Printed("[web] load " + RentazaConstants.instance.moreInfoURL));
        web.Hide();
        Click(facebook);
        Assert.True(Printed("[web] load https://www.facebook.com/ExampleKidsApps"));
        Assert.Equal("Rentaza on Facebook", web.headerLabel.text);
        web.Hide();
        Click(rate);
        Assert.True(Printed("[url] open https://itunes.apple.com/app/idAPP_STORE_ID_DOCTOR"));
        Click(mail);
        Assert.True(Printed("[mail] compose to support@app-vendor.example subject \"Hi Rentaza Doctor,\" body \"We love"));
        Assert.True(Printed("Sent from: Stand-in Tablet\\nAndroid OS 9 / API-28\\nApp version: "));

        Click(creditsButton);
        Assert.True(credits.mainPanelGO.activeSelf);
        EngineHost.Run(0.2f);
        Assert.Equal(Vector3.one * 2, credits.popupGO.transform.localScale);
        Click(credits.mainPanelGO.transform.GetChild(1).gameObject);
        Assert.False(credits.mainPanelGO.activeSelf);

        EngineHost.InternetReachable = false;
        foreach (GameObject b in new[] { moreApps, learn, rate, facebook, mail })
        {
            popup.HideInstantly();
            int lines = EngineHost.Printed.Count;
            Click(b);
            Assert.True(popup.mainPanelGO.activeSelf);
            Assert.Equal("An internet connection is required.", popup.labelBody.text);
            Assert.Equal(lines, EngineHost.Printed.Count);
        }
    }

    [Fact]
    public void DimmerFollowsTheTray()
    {
        BuildTray();
        FadeOnSettingsOpen dimmer = null;
        EngineHost.Build(() =>
        {
            dimmer = Add<UITexture>("dimmer").gameObject.AddComponent<FadeOnSettingsOpen>();
            dimmer.gameObject.AddComponent<BoxCollider>();
        });
        EngineHost.Step();
        UITexture texture = dimmer.GetComponent<UITexture>();
        Assert.False(dimmer.GetComponent<Collider>().enabled);
        Click(tray.clickablePanel);
        EngineHost.Run(0.6f);
        Assert.True(dimmer.GetComponent<Collider>().enabled);
        Assert.Equal(0.7f, texture.color.a, 2);
        Click(tray.clickablePanel);
        EngineHost.Run(0.6f);
        Assert.False(dimmer.GetComponent<Collider>().enabled);
        Assert.Equal(0f, texture.color.a, 2);
    }

    [Fact]
    public void PopupHidesByItselfAndCallsBackFalseOnCloseAndTrueOnConfirm()
    {
        EngineHost.Build(Scene);
        EngineHost.Step();
        Assert.False(popup.mainPanelGO.activeSelf);
        popup.Show("Hello", true, 1f);
        Assert.Equal("Hello", popup.labelBody.text);
        Assert.False(popup.okButtonGO.activeSelf);
        EngineHost.Run(0.9f);
        Assert.True(popup.mainPanelGO.activeSelf);
        EngineHost.Run(0.2f);
        Assert.False(popup.mainPanelGO.activeSelf);

        var answers = new System.Collections.Generic.List<bool>();
        popup.Show("Sure?", true, 1f, true, true, a => answers.Add(a));
        EngineHost.Run(1.5f);
        Assert.True(popup.mainPanelGO.activeSelf);
        Click(popup.closeButtonGO);
        Assert.False(popup.mainPanelGO.activeSelf);
        popup.Show("Sure?", false, 1f, true, true, a => answers.Add(a));
        EngineHost.Run(0.7f);
        Click(popup.okButtonGO);
        Assert.Equal(new[] { false, true }, answers);
    }

    [Fact]
    public void WebViewPausesTimeShowsThePageAndTheBackKeyHidesIt()
    {
        EngineHost.Build(Scene);
        EngineHost.Step();
        int hidden = 0;
        web.OnHide += () => hidden++;
        string url = Page("<p>page</p>");
        web.Show(url, "Page");
        Assert.Equal(0f, Time.timeScale);
        Assert.True(web.mainPanelGO.activeSelf);
        EngineHost.Step();
        Assert.True(Printed("[web] show"));
        EngineHost.PressKey(KeyCode.Escape);
        Assert.True(Printed("[web] hide"));
        Assert.Equal(1f, Time.timeScale);
        Assert.False(web.mainPanelGO.activeSelf);
        Assert.Equal(1, hidden);

        EngineHost.InternetReachable = false;
        web.Show(url);
        Assert.Equal(1f, Time.timeScale);
        Assert.True(popup.mainPanelGO.activeSelf);
    }

    [Fact]
    public void CachedPageFallsBackToTheDefaultHtmlAndIsRefreshedOnline()
    {
        EngineHost.Build(Scene);
        EngineHost.Step();
        string url = Page("<p>fresh</p>");
        string fallback = ((TextAsset)Resources.Load("WebViewDefault")).text;

        EngineHost.InternetReachable = false;
        web.ShowWithCacheInPlayerPrefs(url, "cache", "WebViewDefault");
        Assert.True(Printed("[web] load html " + fallback.Length + " chars, base " + url));
        web.Hide();

        EngineHost.InternetReachable = true;
        web.ShowWithCacheInPlayerPrefs(url, "cache", "WebViewDefault");
        Assert.True(Printed("[web] load " + url));
        Assert.True(EngineHost.RunUntil(() => PlayerPrefs.GetString("cache", "") != "", 2f));
        Assert.Equal("<p>fresh</p>", PlayerPrefs.GetString("cache"));
        web.Hide();

        EngineHost.InternetReachable = false;
        web.ShowWithCacheInPlayerPrefs(url, "cache", "WebViewDefault");
        Assert.True(Printed("[web] load html 12 chars"));
    }

    [Fact]
    public void ShopOpensTheShoppingPageAndLogsIt()
    {
        ControllerShopping shop = null;
        GameObject button = null, standalone = null;
        EngineHost.Build(() =>
        {
            Scene();
            shop = Add<ControllerShopping>("shop");
            button = Button(shop, "HandleShoppingButtonPress");
            standalone = Button(Add<ControllerStandaloneShoppingPanel>("standalone"), "HandleInGameShoppingButtonPress");
        });
        EngineHost.Step();
        Click(button);
        Assert.True(Printed("[analytics] event Menu BuyWebsite InSettings"));
        Assert.True(Printed("[web] load " + RentazaConstants.instance.shoppingURL));
        web.Hide();
        Click(standalone);
        Assert.True(Printed("[web] load " + ConstantsUIPhase2.amazonShoppingURL));
        web.Hide();

        EngineHost.InternetReachable = false;
        int lines = EngineHost.Printed.Count;
        Click(button);
        Assert.True(popup.mainPanelGO.activeSelf);
        Assert.Equal(lines, EngineHost.Printed.Count);
    }
}
