/*
 * Drives the settings tray, its math gate and the screens it leads to through a host that builds
 * scenes, steps frames, taps screen points, presses keys and records printed lines for Printed to
 * check. Scene builds the shared camera, audio manager, popup and web view, and BuildTray adds the
 * tray with its keypad, toggles and tab. Place, Button, Key and Toggle give each clickable they
 * make its own grid cell, so Click can hit it by screen point. Answer multiplies an equation
 * label's two factors and types the product to pass or fail a gate.
 */
using System.IO;
using Rentaza;
using Rentaza.CrossPromo;
using UnityEngine;
using Xunit;

/// The settings tray as its scene holds it: the tray tab, the math gate's keypad, the settings
/// toggles and buttons, the popup, the web view and the audio manager.
public class SettingsTests : EngineTest
{
    /// <summary>
    /// Scene's camera at z -10, looking toward the z 0 plane where Place lays the clickables; Click
    /// projects through it.
    /// </summary>
    Camera cam;
    /// <summary>
    /// Count of objects Place has laid out. It picks the next grid cell and is never reset within a
    /// test, so each placed object gets its own cell.
    /// </summary>
    int slots;
    ControllerSettingsPanel tray;
    /// <summary>
    /// Digit keys indexed by their digit, so Answer clicks keys[c - '0'] for each character it
    /// types; the parent gate test refills the array with its own buttons.
    /// </summary>
    GameObject[] keys = new GameObject[10];
    GameObject enter;
    ControllerPopup popup;
    ControllerWebView web;
    /// <summary>
    /// Counts of the tray's OnTrayOpen and OnTrayClose events, hooked up in BuildTray.
    /// </summary>
    int opened, closed;

    /// <summary>
    /// Creates a named object and, when a parent is given, puts it under the parent's transform.
    /// </summary>
    static GameObject Go(string name, GameObject parent = null)
    {
        GameObject go = new GameObject(name);
        if (parent != null) go.transform.parent = parent.transform;
        return go;
    }

    /// <summary>
    /// Shorthand for a fresh object named name that holds one new component of type T, returned for
    /// wiring.
    /// </summary>
    static T Add<T>(string name, GameObject parent = null) where T : Component { return Go(name, parent).AddComponent<T>(); }

    GameObject Place(string name, GameObject parent)
    {
        GameObject b = Go(name, parent);
        // Lays objects on a grid ten cells wide with 1.2 units between cells: slot 0 lands at
        // (-5.4, 4), slot 9 at (5.4, 4), and slot 10 starts the next row at (-5.4, 2.8).
        b.transform.position = new Vector3(slots % 10 * 1.2f - 5.4f, 4f - slots / 10 * 1.2f, 0);
        slots++;
        // The box collider gives the tap at this object's screen point something to hit.
        b.AddComponent<BoxCollider>();
        return b;
    }

    /// <summary>
    /// Names the object after the method and adds a UIButton whose onClick calls that method on
    /// target.
    /// </summary>
    GameObject Button(MonoBehaviour target, string method, GameObject parent = null)
    {
        GameObject b = Place(method, parent);
        b.AddComponent<UIButton>().onClick.Add(new EventDelegate(target, method));
        return b;
    }

    /// A keypad key sends its message to the tray on click, as NGUI's UIButtonMessage does (a
    /// UIButton would block the tray tab's click that the enter key sends in the link flow).
    class KeyMessage : MonoBehaviour
    {
        public MonoBehaviour target;
        public string method;
        void OnClick() { target.SendMessage(method); }
    }

    /// <summary>
    /// A keypad key built with KeyMessage instead of UIButton, named after the tray method it
    /// sends.
    /// </summary>
    GameObject Key(MonoBehaviour target, string method, GameObject parent)
    {
        KeyMessage k = Place(method, parent).AddComponent<KeyMessage>();
        k.target = target;
        k.method = method;
        return k.gameObject;
    }

    /// <summary>
    /// Wires the toggle's onChange to the tray method of that name, so Toggle works only after
    /// BuildTray has assigned tray.
    /// </summary>
    UIToggle Toggle(string method, GameObject parent)
    {
        UIToggle t = Place(method, parent).AddComponent<UIToggle>();
        t.onChange.Add(new EventDelegate(tray, method));
        return t;
    }

    /// <summary>
    /// Writes the HTML to one fixed file in the temp folder, overwriting whatever an earlier call
    /// left there, and returns the file URI for the web view to load.
    /// </summary>
    static string Page(string text)
    {
        string file = Path.Combine(Path.GetTempPath(), "settings-test-page.html");
        File.WriteAllText(file, text);
        return new System.Uri(file).AbsoluteUri;
    }

    /// <summary>
    /// Projects the object's world position to the screen through cam and taps that point, so the
    /// first collider under the point gets the click.
    /// </summary>
    void Click(GameObject b) { EngineHost.Tap(cam.WorldToScreenPoint(b.transform.position)); }

    /// <summary>
    /// Builds the parts that BuildTray and several other tests share: the camera, the audio
    /// manager, and the popup and web view with the child objects their fields point at. The
    /// popup's close and confirm buttons call its Close and Confirm methods.
    /// </summary>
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
        // Builds the shared scene and the tray inside one EngineHost.Build call, then steps the
        // host once before the test goes on.
        EngineHost.Build(() =>
        {
            Scene();
            GameObject root = Go("tray root");
            // The root sits at z 50, behind the buttons at z 0 as seen from the camera at z -10,
            // so a tap on a button meets the button's collider before the root's.
            root.transform.position = new Vector3(0, 0, 50);
            root.AddComponent<BoxCollider>();
            tray = Add<ControllerSettingsPanel>("tray", root);
            // 4410 mono samples at 44100 Hz make a clip of one tenth of a second for the
            // wrong-answer sound, which the first test sees printed as play error.
            tray.errorSFX = AudioClip.Create("error", 4410, 1, 44100, false);
            tray.panelMathProblemContainer = Go("math", tray.gameObject);
            tray.panelSettingsContainer = Go("settings", tray.gameObject);
            tray.labelMathEquation = Add<UILabel>("equation", tray.panelMathProblemContainer);
            tray.labelMathEquationUserEnteredValue = Add<UILabel>("entered", tray.panelMathProblemContainer);
            // The tab is a UIButton calling HandlePanelOpenCloseButtonOnPress; the first test
            // shows one click opening the tray and the next closing it.
            tray.clickablePanel = Button(tray, "HandlePanelOpenCloseButtonOnPress", tray.gameObject);
            // Key i sends HandleCalculator{i}Press, so key 7 sends HandleCalculator7Press; all the
            // keys sit in the math container.
            for (int i = 0; i < 10; i++) keys[i] = Key(tray, "HandleCalculator" + i + "Press", tray.panelMathProblemContainer);
            enter = Key(tray, "HandleCalculatorEnterPress", tray.panelMathProblemContainer);
            // The toggles live in the settings container, which the first test shows hidden until
            // the gate is passed.
            tray.toggleSFX = Toggle("HandleSFXTogglePress", tray.panelSettingsContainer);
            tray.toggleMusic = Toggle("HandleMusicTogglePress", tray.panelSettingsContainer);
            tray.toggleVoiceOver = Toggle("HandleVoiceOverTogglePress", tray.panelSettingsContainer);
            tray.OnTrayOpen += () => opened++;
            tray.OnTrayClose += () => closed++;
        });
        EngineHost.Step();
    }

    /// <summary>
    /// The digits typed so far, read from the entered-value label.
    /// </summary>
    string Entered { get { return tray.labelMathEquationUserEnteredValue.text; } }

    /// <summary>
    /// Types the answer to a shown equation on the digit keys and presses enter; offset lets a test
    /// type a wrong number.
    /// </summary>
    void Answer(string equation, int offset = 0)
    {
        string[] p = equation.Split(" x ");
        // The split on " x " and the trim of spaces and '=' let both the tray's "3 x 4" and the
        // gate's "3 x 4 =" parse to 3 and 4. The product 12 is typed as keys[1] then keys[2]; with
        // offset 1 the typed 13 is surely wrong.
        foreach (char c in (int.Parse(p[0]) * int.Parse(p[1].TrimEnd(' ', '=')) + offset).ToString()) Click(keys[c - '0']);
        Click(enter);
    }

    /// <summary>
    /// Opens the tray and passes its gate with the right product, which leaves the settings
    /// container showing.
    /// </summary>
    void OpenSettings()
    {
        Click(tray.clickablePanel);
        Answer(tray.labelMathEquation.text);
    }

    /// <summary>
    /// Walks the whole gate: opening shows two factors from 2 to 5 with settings hidden, a product
    /// one too high plays the error sound and clears the entry, the right product swaps the math
    /// container for the settings, and a second tab click closes the tray.
    /// </summary>
    [Fact]
    public void TrayOpensOnTheMathGateAndTheRightProductOpensTheSettings()
    {
        BuildTray();
        Click(tray.clickablePanel);
        Assert.True(tray.settingsPanelIsOpen);
        Assert.Equal(1, opened);
        Assert.Matches("^[2-5] x [2-5]$", tray.labelMathEquation.text);
        Assert.False(tray.panelSettingsContainer.activeSelf);
        // Printed searches the host's recorded lines; here it finds the analytics event sent on
        // opening.
        Assert.True(Printed("[analytics] event Menu OpenCalculator"));

        // The label is read again, so the check uses whatever equation is shown at that moment.
        Answer(tray.labelMathEquation.text, 1);
        Assert.True(Printed("play error"));
        Assert.Equal("", Entered);
        Assert.False(tray.panelSettingsContainer.activeSelf);

        // The right answer opens settings, hides the math container and logs the ReachSettings
        // event.
        Answer(tray.labelMathEquation.text);
        Assert.True(tray.panelSettingsContainer.activeSelf);
        Assert.False(tray.panelMathProblemContainer.activeSelf);
        Assert.True(Printed("[analytics] event Menu ReachSettings"));

        // Closing fires OnTrayClose exactly once.
        Click(tray.clickablePanel);
        Assert.False(tray.settingsPanelIsOpen);
        Assert.Equal(1, closed);
    }

    /// <summary>
    /// Checks that the tray moves two other corner items out of the way while it is open.
    /// </summary>
    [Fact]
    public void OpeningTheTrayHidesTheSwitchAndMoreAppsButtonsAndClosingBringsThemBack()
    {
        // The static play-mode flag is set before BuildTray, so every object built afterwards
        // reads it as set.
        SwitchPlayButton.playModeSelected = true;
        BuildTray();
        CrossPromoData data = null;
        MoreAppsButtonView more = null;
        Collider switchCollider = null;
        EngineHost.Build(() =>
        {
            data = Add<CrossPromoData>("cross promo");
            // A 2x2 texture gives the more-apps button an image to show.
            data.moreAppsButtonData.imageTexture = new Texture2D(2, 2);
            more = Add<MoreAppsButtonView>("more apps button");
            more.iconTexture = Add<UITexture>("icon", more.gameObject);
            // The toy manager's own Start (rods, device list) is no part of this job.
            Add<BRILELORManager>("toy manager").enabled = false;
            SwitchPlayButton button = Add<SwitchPlayButton>("switch");
            switchCollider = button.gameObject.AddComponent<BoxCollider>();
            button.gameObject.AddComponent<TweenPosition>();
            button.toysContent = Add<UITexture>("toys", button.gameObject).gameObject;
            button.fingerContent = Add<UITexture>("fingers", button.gameObject).gameObject;
            button.currentMode = Go("current", button.gameObject).transform;
            button.alternativeMode = Go("alternative", button.gameObject).transform;
        });
        // showMoreApps is turned on after the build, and 1.5 s of run lets the button settle at
        // pushedPosition while the switch stays clickable.
        data.showMoreApps = true;
        EngineHost.Run(1.5f);
        Assert.Equal(more.pushedPosition, more.transform.localPosition);
        Assert.True(switchCollider.enabled);

        // Opening the tray moves the more-apps button off pushedPosition and disables the switch's
        // collider within 0.6 s; closing restores both.
        Click(tray.clickablePanel);
        EngineHost.Run(0.6f);
        Assert.NotEqual(more.pushedPosition, more.transform.localPosition);
        Assert.False(switchCollider.enabled);
        Click(tray.clickablePanel);
        EngineHost.Run(0.6f);
        Assert.Equal(more.pushedPosition, more.transform.localPosition);
        Assert.True(switchCollider.enabled);
    }

    [Fact]
    public void KeypadTakesTwoDigitsAndEveryProductIsTwoDigitsLong()
    {
        BuildTray();
        Click(tray.clickablePanel);
        // Three digit presses keep only the first two, so 1, 2, 3 leaves 12.
        Click(keys[1]); Click(keys[2]); Click(keys[3]);
        Assert.Equal("12", Entered);
        // Forty enter presses, each followed by a check that the product then shown lies from 8 to
        // 25. This split needs no trim because the tray's label has no trailing '='.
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
        // RemoteToggleSettingsPanel opens the tray for a link request instead of the tab; the
        // right answer then closes the tray and clears linkAsked.
        tray.RemoteToggleSettingsPanel();
        Assert.True(tray.settingsPanelIsOpen);
        Answer(tray.labelMathEquation.text);
        Assert.False(tray.settingsPanelIsOpen);
        Assert.Equal(1, closed);
        Assert.False(tray.linkAsked);
        // 0.7 s after the answer, the more-info URL loads in the web view and time stays paused at
        // scale 0.
        EngineHost.Run(0.7f);
        Assert.True(Printed("[web] load " + RentazaConstants.instance.moreInfoURL));
        Assert.Equal(0f, Time.timeScale);
    }

    /// <summary>
    /// Toggles write UserSettings and PlayerPrefs and switch the matching audio sources on and off.
    /// </summary>
    [Fact]
    public void TogglesWriteTheSettingsAndAudioSourcesFollowThem()
    {
        BuildTray();
        AudioSource sfx = null, music = null;
        EngineHost.Build(() =>
        {
            // The sfx object keeps AudioSourceType's default type and the music one is set to
            // Music; the test reads the AudioSource each object carries.
            sfx = Add<AudioSourceType>("sfx").GetComponent<AudioSource>();
            AudioSourceType m = Add<AudioSourceType>("music");
            m.audioType = AudioType.Music;
            music = m.GetComponent<AudioSource>();
        });
        // Changing the toggle while the tray is closed leaves sfxEnabled true, and opening
        // settings sets the toggle back on to match.
        tray.toggleSFX.value = false;
        Assert.True(UserSettings.sfxEnabled);

        OpenSettings();
        Assert.True(tray.toggleSFX.value);
        // Clicking the sfx and music toggles turns both settings off, leaves voice-over on, stores
        // 0 under UserSettings.sfxEnabled and disables both sources.
        Click(tray.toggleSFX.gameObject);
        Click(tray.toggleMusic.gameObject);
        Assert.False(UserSettings.sfxEnabled);
        Assert.False(UserSettings.musicEnabled);
        Assert.True(UserSettings.voiceOverEnabled);
        Assert.Equal(0, PlayerPrefs.GetInt("UserSettings.sfxEnabled", 1));
        Assert.False(sfx.enabled);
        Assert.False(music.enabled);

        // Turning music back on re-enables only the music source.
        Click(tray.toggleMusic.gameObject);
        Assert.True(music.enabled);
        Assert.False(sfx.enabled);
    }

    /// <summary>
    /// Each settings button leads to its page, the credits panel opens and closes, and offline each
    /// link button shows the popup instead of printing anything.
    /// </summary>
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
            // A popup scale of 2 is set here so the check after opening credits can see it kept.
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
        // After one step the credits panel starts hidden.
        EngineHost.Step();
        Assert.False(credits.mainPanelGO.activeSelf);
        OpenSettings();

        // In this scene the more-apps button loads the more-info URL in the web view; web.Hide
        // between clicks closes the view before the next button.
        Click(moreApps);
        Assert.True(Printed("[web] load " + RentazaConstants.instance.moreInfoURL));
        web.Hide();
        // The social page button loads its page and sets the web view's header.
        Click(facebook);
        Assert.True(Printed("[web] load https://www.facebook.com/ExampleKidsApps"));
        Assert.Equal("Rentaza on Facebook", web.headerLabel.text);
        web.Hide();
        // Rate goes through the URL opener rather than the web view, as its printed prefix shows.
        Click(rate);
        Assert.True(Printed("[url] open https://itunes.apple.com/app/idAPP_STORE_ID_DOCTOR"));
        // The mail button composes a message whose body ends with device, OS and app-version
        // lines.
        Click(mail);
        Assert.True(Printed("[mail] compose to support@app-vendor.example subject \"Hi Rentaza Doctor,\" body \"We love"));
        Assert.True(Printed("Sent from: Stand-in Tablet\\nAndroid OS 9 / API-28\\nApp version: "));

        // Credits shows its panel, and 0.2 s later its popup is at the scale of 2 it was given.
        Click(creditsButton);
        Assert.True(credits.mainPanelGO.activeSelf);
        EngineHost.Run(0.2f);
        Assert.Equal(Vector3.one * 2, credits.popupGO.transform.localScale);
        // Child 1 of the credits panel is the Hide button, added after popupGO at index 0.
        Click(credits.mainPanelGO.transform.GetChild(1).gameObject);
        Assert.False(credits.mainPanelGO.activeSelf);

        // With the internet unreachable, each of the five link buttons must show the connection
        // popup and print nothing.
        EngineHost.InternetReachable = false;
        foreach (GameObject b in new[] { moreApps, learn, rate, facebook, mail })
        {
            // Hiding first means the active check sees the show caused by this click, not one left
            // over.
            popup.HideInstantly();
            // The line count before the click; an equal count afterwards proves no page, URL or
            // mail line was printed.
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

    /// <summary>
    /// Covers the popup's show, timeout, replacement and callbacks.
    /// </summary>
    [Fact]
    public void PopupHidesByItselfAndCallsBackFalseOnCloseAndTrueOnConfirm()
    {
        EngineHost.Build(Scene);
        EngineHost.Step();
        Assert.False(popup.mainPanelGO.activeSelf);
        // Shown with a 1 s time, the ok button stays hidden and the popup is still up at 0.9 s but
        // gone by 1.1 s.
        popup.Show("Hello", true, 1f);
        Assert.Equal("Hello", popup.labelBody.text);
        Assert.False(popup.okButtonGO.activeSelf);
        EngineHost.Run(0.9f);
        Assert.True(popup.mainPanelGO.activeSelf);
        EngineHost.Run(0.2f);
        Assert.False(popup.mainPanelGO.activeSelf);
        // A second Show, passed false, half a second into a timed one keeps the popup up 1.5 s
        // after the first began, so the earlier 1 s timeout no longer hides it.
        popup.Show("First", true, 1f);
        EngineHost.Run(0.5f);
        popup.Show("Second", false);
        EngineHost.Run(1f);
        Assert.True(popup.mainPanelGO.activeSelf);

        var answers = new System.Collections.Generic.List<bool>();
        // With the two extra flags and a callback, the popup is still up after 1.5 s; Close
        // reports false.
        popup.Show("Sure?", true, 1f, true, true, a => answers.Add(a));
        EngineHost.Run(1.5f);
        Assert.True(popup.mainPanelGO.activeSelf);
        Click(popup.closeButtonGO);
        Assert.False(popup.mainPanelGO.activeSelf);
        // The next one, confirmed after 0.7 s, reports true.
        popup.Show("Sure?", false, 1f, true, true, a => answers.Add(a));
        EngineHost.Run(0.7f);
        Click(popup.okButtonGO);
        Assert.Equal(new[] { false, true }, answers);
    }

    [Fact]
    public void WebViewPausesTimeShowsThePageAndTheBackKeyHidesIt()
    {
        // Showing a page pauses time and activates the panel; one step later the native view
        // shows.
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
        // Escape hides the view, restores time scale 1 and raises OnHide once.
        EngineHost.PressKey(KeyCode.Escape);
        Assert.True(Printed("[web] hide"));
        Assert.Equal(1f, Time.timeScale);
        Assert.False(web.mainPanelGO.activeSelf);
        Assert.Equal(1, hidden);

        // Offline, Show leaves time running and puts up the connection popup instead.
        EngineHost.InternetReachable = false;
        web.Show(url);
        Assert.Equal(1f, Time.timeScale);
        Assert.True(popup.mainPanelGO.activeSelf);
    }

    [Fact]
    public void BackKeyClosesTheNativeViewWhenNewAndWhenShownAgainAfterAHide()
    {
        // Escape removes the UniWebView component after a first show, and again after a show that
        // follows a Show and Hide pair.
        EngineHost.Build(Scene);
        EngineHost.Step();
        string url = Page("<p>page</p>");
        web.Show(url);
        EngineHost.Step();
        EngineHost.PressKey(KeyCode.Escape);
        EngineHost.Step();
        Assert.Null(web.GetComponent<UniWebView>());

        web.Show(url);
        web.Hide();
        web.Show(url);
        EngineHost.Step();
        EngineHost.PressKey(KeyCode.Escape);
        EngineHost.Step();
        Assert.Null(web.GetComponent<UniWebView>());
    }

    [Fact]
    public void CachedPageFallsBackToTheDefaultHtmlAndIsRefreshedOnline()
    {
        // Tests the page cache kept in PlayerPrefs under the key cache, with WebViewDefault as the
        // fallback.
        EngineHost.Build(Scene);
        EngineHost.Step();
        string url = Page("<p>fresh</p>");
        // The fallback text from Resources, whose length the printed load line reports.
        string fallback = ((TextAsset)Resources.Load("WebViewDefault")).text;

        // Offline with nothing cached, the fallback HTML is loaded with the page URL as its base.
        EngineHost.InternetReachable = false;
        web.ShowWithCacheInPlayerPrefs(url, "cache", "WebViewDefault");
        Assert.True(Printed("[web] load html " + fallback.Length + " chars, base " + url));
        web.Hide();

        EngineHost.InternetReachable = true;
        // Online the URL itself loads, and within 2 s the fetched page is stored under cache.
        web.ShowWithCacheInPlayerPrefs(url, "cache", "WebViewDefault");
        Assert.True(Printed("[web] load " + url));
        Assert.True(EngineHost.RunUntil(() => PlayerPrefs.GetString("cache", "") != "", 2f));
        Assert.Equal("<p>fresh</p>", PlayerPrefs.GetString("cache"));
        web.Hide();

        EngineHost.InternetReachable = false;
        web.ShowWithCacheInPlayerPrefs(url, "cache", "WebViewDefault");
        // Offline again, the cached <p>fresh</p> loads: 3 + 5 + 4 = 12 characters.
        Assert.True(Printed("[web] load html 12 chars"));
    }

    [Fact]
    public void ShopOpensTheShoppingPageAndLogsIt()
    {
        // Both shop buttons log and open their shopping pages, and offline the popup takes their
        // place.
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
        // The standalone panel's button loads the URL held in ConstantsUIPhase2.
        Assert.True(Printed("[web] load " + ConstantsUIPhase2.amazonShoppingURL));
        web.Hide();

        // Offline the shop button prints nothing and shows the popup.
        EngineHost.InternetReachable = false;
        int lines = EngineHost.Printed.Count;
        Click(button);
        Assert.True(popup.mainPanelGO.activeSelf);
        Assert.Equal(lines, EngineHost.Printed.Count);
    }

    [Fact]
    public void ParentGateAsksAProductAndReportsTheAnswerOnce()
    {
        // A parent gate built from a prefab asks a product of 2 to 4 times 3 to 4 and reports each
        // outcome once.
        ParentGateController gates = null;
        var results = new System.Collections.Generic.List<bool>();
        EngineHost.Build(() =>
        {
            Scene();
            gates = Add<ParentGateController>("gates");
            CalculatorParentGateView prefab = Add<CalculatorParentGateView>("gate");
            prefab.equationLabel = Add<UILabel>("equation", prefab.gameObject);
            prefab.solutionLabel = Add<UILabel>("solution", prefab.gameObject);
            // The gate's keys are UIButtons, refilling keys so Answer can type on them; Cancel is
            // added last, which makes it the last child.
            for (int i = 0; i < 10; i++) keys[i] = Button(prefab, "Handle" + i + "Press", prefab.gameObject);
            enter = Button(prefab, "HandleEnterPress", prefab.gameObject);
            Button(prefab, "Cancel", prefab.gameObject);
            // MakeAsset turns the built view into the prefab the controller instantiates.
            gates.parentGatePrefab = EngineHost.MakeAsset(prefab.gameObject);
        });
        CalculatorParentGateView gate = null;
        // Asks for a gate twice in a row; only one gate exists afterwards, and the results below
        // only fit the first callback, which adds ok unchanged.
        System.Action show = () =>
        {
            gates.ShowParentGate(ok => results.Add(ok));
            gates.ShowParentGate(ok => results.Add(!ok));
            EngineHost.Step();
            Assert.Single(gates.GetComponentsInChildren<CalculatorParentGateView>());
            gate = gates.GetComponentInChildren<CalculatorParentGateView>();
            Assert.Matches("^[2-4] x [3-4] =$", gate.equationLabel.text);
        };
        show();
        Click(keys[1]); Click(keys[2]); Click(keys[3]);
        Assert.Equal("12", gate.solutionLabel.text);
        // Clears the kept 12 first, as the two-digit limit would otherwise drop the digits Answer
        // types.
        gate.solutionLabel.text = "";
        Answer(gate.equationLabel.text);
        // gate == null uses Unity's equality for destroyed objects, so it holds once the answered
        // gate is gone.
        Assert.True(gate == null);
        show();
        // Off by one, so this round reports false.
        Answer(gate.equationLabel.text, 1);
        show();
        // The last child is the Cancel button; cancelling closes the gate and reports false.
        Click(gate.transform.GetChild(gate.transform.childCount - 1).gameObject);
        Assert.True(gate == null);
        // Three rounds give three results: right, wrong, cancel.
        Assert.Equal(new[] { true, false, false }, results);
    }

    /// <summary>
    /// Sets an instance field by name whatever its access; for a wrong name GetField returns null
    /// and the SetValue call throws.
    /// </summary>
    static void SetField(object target, string name, object value)
    {
        target.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public).SetValue(target, value);
    }

    [Fact]
    public void LanguageChangeRelocalizesTextsFlagsGlowsAndClips()
    {
        // Switching the main language to French relocalizes a TextMesh, flips the flag and glow
        // objects and swaps the main clip, while the bilingual clip follows only the secondary
        // language.
        LanguageManager languages = null;
        TextMesh text = null;
        GameObject flags = null, french = null, enGlow = null, frGlow = null, secondary = null;
        AudioClip en = AudioClip.Create("EN_Hello", 100, 1, 44100, false), fr = AudioClip.Create("FR_Hello", 100, 1, 44100, false);
        // The clips registered under EN_Hello and FR_Hello are what the Hello clips resolve to.
        EngineHost.RegisterResource("EN_Hello", en);
        EngineHost.RegisterResource("FR_Hello", fr);
        var clip = new LocalizableAudioClip("Hello");
        var clip2 = new BilingualLocalizableAudioClip("Hello");
        EngineHost.Build(() =>
        {
            Scene();
            languages = Add<LanguageManager>("languages", Go("language panel"));
            text = Add<TextMesh>("title");
            // The TextMesh starts with a localization key, which Localize3DText replaces with text
            // in the current language.
            text.text = "InternetConnectionRequired";
            text.gameObject.AddComponent<Localize3DText>();
            LocalizeActivationCustomKey activation = Add<LocalizeActivationCustomKey>("flags");
            // The key is set by reflection; the flags object's child 0 stands for English and
            // child 1 for French, as shownInEnglish checks.
            SetField(activation, "key", "Language_icon");
            flags = activation.gameObject;
            Go("flag_en", flags); Go("flag_fr", flags);
            GameObject list = Go("list");
            UISprite enEntry = Add<UISprite>("en", list), frEntry = Add<UISprite>("fr", list);
            // The sprite names tie each list entry to its language, and each entry's glow child
            // marks the chosen one.
            enEntry.spriteName = "flag_en"; frEntry.spriteName = "flag_fr";
            Go("button", enEntry.gameObject).AddComponent<GlowController>();
            french = Button(languages, "ChangeToFrench", frEntry.gameObject);
            french.AddComponent<GlowController>();
            enGlow = Go("glow", enEntry.gameObject); frGlow = Go("glow", frEntry.gameObject);
            secondary = Button(languages, "ChangeSecondaryToFrench");
        });
        System.Action<bool> shownInEnglish = english =>
        {
            Assert.Equal(english, flags.transform.GetChild(0).gameObject.activeSelf);
            Assert.Equal(!english, flags.transform.GetChild(1).gameObject.activeSelf);
            Assert.Equal(english, enGlow.activeSelf);
            Assert.Equal(!english, frGlow.activeSelf);
        };
        EngineHost.Step();
        Assert.Equal("An internet connection is required.", text.text);
        shownInEnglish(true);
        // At start both clips resolve to the English one.
        Assert.Same(en, clip.clip);
        Assert.Same(en, clip2.clip2);

        Click(french);
        Assert.Equal("French", Localization.language);
        Assert.Equal("Une connexion Internet est nécessaire.", text.text);
        shownInEnglish(false);
        Assert.Same(fr, clip.clip);
        // clip2 stays English after the main switch; only ChangeSecondaryToFrench moves it, after
        // which the one-shot plays FR_Hello.
        Assert.Same(en, clip2.clip2);

        Click(secondary);
        Assert.Equal("French", SecondaryLocalization.language);
        // The source is added outside Build, after the secondary switch.
        AudioSource source = Add<AudioSource>("voice");
        source.PlayOneShotControlledSecondary(clip2);
        Assert.True(Printed("voice play FR_Hello (one-shot)"));
    }

    static void Entries(MonoBehaviour c, string keyName, params (object key, GameObject go)[] entries)
    {
        // Fills a component's private objectsToActivate list by reflection, one element of the
        // list's element type per pair. The field named keyName gets the key and the gameObject
        // field gets the object; CreateInstance with true also allows a non-public constructor.
        var field = c.GetType().GetField("objectsToActivate", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
        var list = (System.Collections.IList)System.Activator.CreateInstance(field.FieldType);
        System.Type type = field.FieldType.GetGenericArguments()[0];
        foreach (var e in entries)
        {
            object entry = System.Activator.CreateInstance(type, true);
            type.GetField(keyName).SetValue(entry, e.key);
            type.GetField("gameObject").SetValue(entry, e.go);
            list.Add(entry);
        }
        field.SetValue(c, list);
    }

    [Fact]
    public void ObjectsShowByStoreToyPlayModeAndApplePayAtStart()
    {
        // Under the host's defaults at start, the Google Play, Words, finger-mode and pay-disabled
        // objects stay active and their counterparts become inactive.
        GameObject google = null, apple = null, words = null, shapes = null, toys = null, fingers = null, disabled = null, card = null;
        EngineHost.Build(() =>
        {
            google = Go("google"); apple = Go("apple"); words = Go("words"); shapes = Go("shapes");
            Entries(Add<StoreDependantActiveState>("by store"), "store", (StoreSelection.Store.GooglePlay, google), (StoreSelection.Store.AppleStore, apple));
            Entries(Add<ToyDependantActiveState>("by toy"), "toy", (RentazaConstants.Toys.Words, words), (RentazaConstants.Toys.Shapes, shapes));
            // The toy manager's own Start (rods, device list) is no part of this job.
            Add<BRILELORManager>("toy manager").enabled = false;
            toys = Add<PlayModeDependant>("toys only").gameObject;
            // Only the toy-mode object gets activateIn set; the fingers one keeps the default.
            toys.GetComponent<PlayModeDependant>().activateIn = PlayModeDependant.Type.ToyMode;
            fingers = Add<PlayModeDependant>("fingers only").gameObject;
            disabled = Add<ApplePayDependent>("no apple pay").gameObject;
            disabled.GetComponent<ApplePayDependent>().activeIf = new System.Collections.Generic.List<RentazaPay.Status> { RentazaPay.Status.Disabled };
            card = Add<ApplePayDependent>("apple pay").gameObject;
            card.GetComponent<ApplePayDependent>().activeIf = new System.Collections.Generic.List<RentazaPay.Status> { RentazaPay.Status.EnabledWithCreditCard };
        });
        EngineHost.Step();
        Assert.True(google.activeSelf); Assert.False(apple.activeSelf);
        Assert.True(words.activeSelf); Assert.False(shapes.activeSelf);
        Assert.False(toys.activeSelf); Assert.True(fingers.activeSelf);
        Assert.True(disabled.activeSelf); Assert.False(card.activeSelf);
    }

    [Fact]
    public void BackKeyClosesTheTrayAndTheMoreAppsViewOnlyWhileOpen()
    {
        BuildTray();
        // Escape closes the tray only while it is open and pulls the more-apps view back only
        // while it is pushed.
        MoreAppsView view = null;
        EngineHost.Build(() =>
        {
            tray.clickablePanel.AddComponent<BackButtonSettingsClose>();
            view = Add<UIWidget>("more apps").gameObject.AddComponent<MoreAppsView>();
            view.widget = view.GetComponent<UIWidget>();
            view.verticalScrollView = Add<UIScrollView>("scroll", view.gameObject);
            view.verticalScrollObject = view.verticalScrollView.gameObject;
            view.topBarObject = Go("top bar", view.gameObject);
            view.state = MoreAppsView.State.Pulled;
            Button(view, "Pull", view.gameObject).AddComponent<BackButtonMoreAppsViewBackClick>();
        });
        // Escape with the tray closed and the view pulled changes nothing.
        EngineHost.PressKey(KeyCode.Escape);
        Assert.False(tray.settingsPanelIsOpen);
        Assert.Equal(MoreAppsView.State.Pulled, view.state);

        Click(tray.clickablePanel);
        EngineHost.PressKey(KeyCode.Escape);
        Assert.False(tray.settingsPanelIsOpen);
        Assert.Equal(1, closed);

        // Pushing the view hides the tray; Escape then starts pulling it back and unhides the tray
        // without counting another close.
        MoreAppsView.PushInstance();
        Assert.True(tray.isHidden);
        EngineHost.Run(0.7f);
        Assert.Equal(MoreAppsView.State.Pushed, view.state);
        EngineHost.PressKey(KeyCode.Escape);
        Assert.Equal(MoreAppsView.State.IsPulling, view.state);
        Assert.False(tray.isHidden);
        Assert.Equal(1, closed);
        // 1.1 s later the pull has finished.
        EngineHost.Run(1.1f);
        Assert.Equal(MoreAppsView.State.Pulled, view.state);

        // With cross-promo data and its texture present, the settings more-apps button starts
        // pushing the view and hides the tray.
        EngineHost.Build(() => Add<CrossPromoData>("cross promo").moreAppsButtonData.imageTexture = new Texture2D(2, 2));
        OpenSettings();
        Click(Button(tray, "OpenMoreAppsSection", tray.panelSettingsContainer));
        Assert.Equal(MoreAppsView.State.IsPushing, view.state);
        Assert.True(tray.isHidden);
    }

    [Fact]
    public void LaunchesAreCountedAndAResetKeepsTheSoundSettings()
    {
        // Each SessionCounter counts a launch, and the difficulty reset clears the progress and
        // launch count but keeps the sound and unlock settings.
        GameObject reset = null;
        EngineHost.Build(() =>
        {
            Scene();
            Add<SessionCounter>("counter");
            reset = Button(Add<DifficultyController>("difficulty"), "HandleButtonPressResetDifficulty");
        });
        Assert.Equal(1, SessionCounter.numberOfTimesAppHasBeenOpened);
        // A second counter in a new build stores 2.
        EngineHost.Build(() => Add<SessionCounter>("counter"));
        Assert.Equal(2, PlayerPrefs.GetInt("NumberOfTimesOpened"));

        UserSettings.sfxEnabled = false;
        UserSettings.voiceOverEnabled = false;
        UserSettings.rodModeUnlockingCompleted = true;
        // Progress is stored so the reset has a key to delete.
        PlayerPrefs.SetInt("Progress", 3);
        Click(reset);
        Assert.False(PlayerPrefs.HasKey("Progress"));
        Assert.False(PlayerPrefs.HasKey("NumberOfTimesOpened"));
        Assert.False(UserSettings.sfxEnabled);
        Assert.False(UserSettings.voiceOverEnabled);
        // After the reset, extendedStoryTellingVoiceOverEnabled is true and
        // rodModeUnlockingCompleted stays true.
        Assert.True(UserSettings.extendedStoryTellingVoiceOverEnabled);
        Assert.True(UserSettings.rodModeUnlockingCompleted);
    }

    [Fact]
    public void HoldingTheTopLeftCornerSetsTheDebugFlagForSixSeconds()
    {
        // Starts from a cleared static flag.
        GameSettings.cheatCodeEnteredDebugMenu = false;
        EngineHost.Build(() => Add<CornerPressCheatCodeController>("cheat"));
        // A 0.5 s hold at (1000, 1500) and a 0.2 s hold at (20, 1500) set nothing.
        EngineHost.TouchDown(0, new Vector2(1000, 1500));
        EngineHost.Run(0.5f);
        EngineHost.TouchUp(0);
        EngineHost.TouchDown(0, new Vector2(20, 1500));
        EngineHost.Run(0.2f);
        EngineHost.TouchUp(0);
        EngineHost.Step();
        Assert.False(GameSettings.cheatCodeEnteredDebugMenu);

        // A 0.3 s hold at (20, 1500) sets the flag, which is still set 5.5 s later and cleared by
        // 6.1 s.
        EngineHost.TouchDown(0, new Vector2(20, 1500));
        EngineHost.Run(0.3f);
        EngineHost.TouchUp(0);
        Assert.True(GameSettings.cheatCodeEnteredDebugMenu);
        EngineHost.Run(5.5f);
        Assert.True(GameSettings.cheatCodeEnteredDebugMenu);
        EngineHost.Run(0.6f);
        Assert.False(GameSettings.cheatCodeEnteredDebugMenu);
    }

    [Fact]
    public void AudioManagerPlaysByTheSettingsAndDipsTheMusicWhileSwitching()
    {
        // Sounds and voice-overs play through named sources and obey the voice-over setting;
        // SwitchMusic dips the volume, changes the clip and restores the volume.
        AudioManager audio = null;
        // 441000 samples at 44100 Hz make ten-second clips, longer than all the waits here put
        // together.
        AudioClip main = AudioClip.Create("main", 441000, 1, 44100, false), other = AudioClip.Create("other", 441000, 1, 44100, false);
        EngineHost.Build(() =>
        {
            audio = Add<AudioManager>("sounds");
            audio.musicSource = Add<AudioSource>("music", audio.gameObject);
            audio.musicSource.clip = main;
            // The child named Voiceovers is the source the voice-over line reports.
            Add<AudioSource>("Voiceovers", audio.gameObject);
        });
        EngineHost.Step();
        audio.PlaySound(AudioClip.Create("click", 100, 1, 44100, false));
        audio.PlayVO(AudioClip.Create("hello", 100, 1, 44100, false));
        Assert.True(Printed("[audio] sounds play click"));
        Assert.True(Printed("[audio] Voiceovers play hello"));
        UserSettings.voiceOverEnabled = false;
        audio.PlayVO(AudioClip.Create("bye", 100, 1, 44100, false));
        Assert.False(Printed("play bye"));

        // 0.45 s in, the volume is down between 0.09 and 0.2 with the old clip still set; by 0.55
        // s the new clip plays, and by 1.15 s the volume is back at 1.
        audio.SwitchMusic(other);
        EngineHost.Run(0.45f);
        Assert.InRange(audio.musicSource.volume, 0.09f, 0.2f);
        Assert.Same(main, audio.musicSource.clip);
        EngineHost.Run(0.1f);
        Assert.True(Printed("[audio] music play other"));
        EngineHost.Run(0.6f);
        Assert.Equal(1f, audio.musicSource.volume, 2);
        // Switching back leaves the main clip playing after 0.6 s.
        audio.SwitchToMainMusic();
        EngineHost.Run(0.6f);
        Assert.Same(main, audio.musicSource.clip);
        Assert.True(audio.musicSource.isPlaying);
    }
}
