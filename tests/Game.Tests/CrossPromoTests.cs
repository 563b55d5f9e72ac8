/*
 * Tests for the cross-promotion feature. Each test builds a CrossPromoScene from settings text,
 * launches it at a session number, and advances engine time with EngineHost.Run, Step or RunUntil.
 * It then checks the parsed data, stored PlayerPrefs, cached files, the pop-up and more-apps
 * views, and printed log lines. The base EngineTest constructor runs first and resets the engine,
 * and this class's constructor then empties the image cache. Because of that order, no test sees
 * preferences, objects or cached promotions left by another. The Offline settings stand for a
 * server that cannot be reached, so downloads fail and only defaults or cached data apply.
 */
using System.IO;
using System.Linq;
using Rentaza.CrossPromo;
using UnityEngine;
using Xunit;

public class CrossPromoTests : EngineTest
{
    /// <summary>
    /// xUnit makes a new instance for every test, so this recursive delete runs before each one.
    /// Without it, files such as rate.png from an earlier test would make later cache assertions
    /// pass or fail by test order.
    /// </summary>
    public CrossPromoTests()
    {
        if (Directory.Exists(CacheManager.CACHE_PATH)) Directory.Delete(CacheManager.CACHE_PATH, true);
    }

    static string Offline { get { return CrossPromoScene.SettingsText("missing"); } }

    [Fact]
    public void DownloadUsesTheStoreSettingsAndTheDrawnGroupAndKeepsTheDataForAReload()
    {
        // The main settings are offline but storeSettings names the "data" stub. The BASE_URL
        // assertion below shows that the store settings decide where data comes from.
        var scene = new CrossPromoScene { settings = Offline, storeSettings = CrossPromoScene.SettingsText("data") }.Launch();
        EngineHost.Run(0.1f);

        Assert.EndsWith("/stubs/CrossPromoServer/data/", Settings.BASE_URL);
        Assert.StartsWith("file://", Settings.IMAGE_BASE_URL);
        // The drawn group is the letter at the stored "Test Number" index. For example, index 2
        // gives "c", an expected testID of 3 (IndexOf plus one) and a button URL ending in
        // "new-c".
        string group = "abcd"[PlayerPrefs.GetInt("Test Number")].ToString();
        Assert.True(Printed("CrossPromotion TestGroup " + group));
        Assert.Equal("abcd".IndexOf(group) + 1, scene.data.testID);
        Assert.Equal("https://store.example/new-" + group, scene.data.instantPromotion.downloadedInfo.button2URL);
        Assert.True(scene.data.dataHasDownloaded);

        // the server is gone, but a reloaded scene parses the text kept from this run
        scene.storeSettings = Offline;
        // Reloading a level re-parses the text kept from the first download, so the data stays
        // downloaded and not failed even though the store settings now point at the offline
        // folder.
        Application.LoadLevel("menu");
        EngineHost.Run(0.1f);
        Assert.True(scene.data.dataHasDownloaded);
        Assert.False(scene.data.dataDownloadHasFailed);
        Assert.Equal("abcd".IndexOf(group) + 1, scene.data.testID);
    }

    [Fact]
    public void DataSeedsDefaultsSavesTheDownloadedValuesAndFetchesImagesWhileAllowed()
    {
        // Before any time passes, only seeded defaults exist: rating session 4, email session 10
        // and more-apps off. After the download these become the server values, for example rating
        // session 2.
        var scene = new CrossPromoScene().Launch();
        Assert.Equal(4, scene.data.ratingSession);
        Assert.Equal(10, PlayerPrefs.GetInt("EmailSession"));
        Assert.False(scene.data.showMoreApps);

        // With image fetching blocked, the data still counts as downloaded but no texture is
        // loaded. This separates the text download from the image download.
        scene.textures.allowDownload = false;
        EngineHost.Run(0.5f);
        Assert.True(scene.data.dataHasDownloaded);
        Assert.Equal(2, PlayerPrefs.GetInt("RatingSession"));
        Assert.Equal("True", PlayerPrefs.GetString("ShowMoreAppsEnabled"));
        Assert.Null(scene.data.moreAppsButtonData.imageTexture);

        scene.textures.allowDownload = true;
        EngineHost.Run(1f);
        Assert.Equal(2, scene.data.moreAppsButtonData.imageTexture.width);
        // The stub images give widths 2 and 4 and height 3. A hero app marked disabled is skipped
        // and keeps a null texture.
        Assert.All(scene.data.heroSection.apps.Where(a => a.enabled), a => Assert.Equal(4, a.imageTexture.width));
        Assert.Null(scene.data.heroSection.apps.Single(a => !a.enabled).imageTexture);
        Assert.Equal(3, scene.data.rateUsPromotion.downloadedInfo.imageTexture.height);
    }

    [Fact]
    public void DataIsInOnlyWhenBothPartsAreAndOnlyAMainFailureSetsTheFlag()
    {
        var scene = new CrossPromoScene();
        // Renaming the "chef-promotions-" part makes only the second request fail. The main data
        // arrives, but dataHasDownloaded needs both parts, and the failure flag stays false
        // because only a main failure sets it.
        scene.settings = scene.settings.Replace("chef-promotions-", "none-");
        scene.Launch();
        EngineHost.Run(0.2f);
        Assert.True(scene.data.mainDataHasDownloaded);
        Assert.False(scene.data.dataHasDownloaded);
        Assert.False(scene.data.dataDownloadHasFailed);

        scene.settings = Offline;
        scene.Launch();
        EngineHost.Run(0.2f);
        Assert.True(scene.data.dataDownloadHasFailed);
        Assert.False(scene.data.mainDataHasDownloaded);
    }

    [Fact]
    public void TheParserKeepsEachKnownSectionTypeWithItsToyAndApps()
    {
        var scene = new CrossPromoScene().Launch();
        EngineHost.Run(0.1f);
        // Sections keep the order they have in the downloaded data, and the toy types are checked
        // in the same order, so index 3 is a rectangle-banner section with no toy.
        Assert.Equal(new[] { SectionData.Type.AppListWithBanner, SectionData.Type.AppList, SectionData.Type.SquareBanners, SectionData.Type.RectangleBanners }, scene.data.appSections.Select(x => x.type));
        Assert.Equal(new[] { RentazaConstants.Toys.Words, RentazaConstants.Toys.Counts, RentazaConstants.Toys.Shapes, RentazaConstants.Toys.None }, scene.data.appSections.Select(x => x.toyType));
        AppData app = scene.data.appSections[0].apps[1];
        // Comparing two object arrays checks all six parsed fields of the second app in one
        // assertion.
        Assert.Equal(new object[] { "Sesame", "icon.png", "https://store.example/sesame", "id-sesame", RentazaConstants.App.Sesame, true }, new object[] { app.displayName, app.imageURL, app.linkURL, app.appID, app.appType, app.enabled });
        Assert.Equal(PopUpView.DisplayMode.URLAndCancel, scene.data.rateUsPromotion.downloadedInfo.displayMode);
        Assert.Equal(PopUpView.DisplayMode.MailingList, scene.data.emailPromotion.downloadedInfo.displayMode);
    }

    [Fact]
    public void NewerPromotionsAreCachedAndLoadedOnTheNextLaunch()
    {
        // At session 3 the rating and email promotions are saved to the cache but the instant one
        // is not. rate_i records the saved rating id, 2.
        var scene = new CrossPromoScene().Launch(3);
        EngineHost.Run(1f);
        Assert.True(File.Exists(CacheManager.CACHE_PATH + "/rate.png"));
        Assert.True(File.Exists(CacheManager.CACHE_PATH + "/email.png"));
        Assert.False(File.Exists(CacheManager.CACHE_PATH + "/instant.png"));
        Assert.Equal(2, PlayerPrefs.GetInt("rate_i"));

        // offline, at the downloaded rating session: the cached rating pop-up shows
        scene.settings = Offline;
        // One frame is enough here. Offline, the cached rating info is loaded at once, and session
        // 2 is the downloaded rating session stored by the previous run, so its 4-pixel-wide image
        // and label fill the pop-up.
        scene.Launch(2);
        EngineHost.Step();
        PromotionData.Info cached = scene.data.rateUsPromotion.cachedInfo;
        Assert.Equal(4, cached.imageTexture.width);
        Assert.Same(cached.imageTexture, scene.popUp.imageDisplay.mainTexture);
        Assert.Equal("RateUs", scene.popUp.label1.text);
        Assert.Equal(PopUpView.DisplayMode.PayAndURL, scene.data.upsellPromotion.cachedInfo.displayMode);
    }

    [Fact]
    public void ACachedPromotionIsNotSavedAgainUnlessItsIdIsNewer()
    {
        var scene = new CrossPromoScene().Launch(3);
        EngineHost.Run(1f);
        // After the file is deleted, a relaunch with the same ids does not write it again, because
        // the id is not newer than the stored one. The cached info is then marked not for use.
        File.Delete(CacheManager.CACHE_PATH + "/rate.png");
        scene.Launch(3);
        EngineHost.Run(1f);
        Assert.False(File.Exists(CacheManager.CACHE_PATH + "/rate.png"));
        Assert.False(scene.data.rateUsPromotion.cachedInfo.shouldUse);
    }

    [Fact]
    public void TheRatingPopUpShowsAtItsSessionWithTheDefaultInfoWhenNothingIsCached()
    {
        // Offline, the seeded rating session of 4 applies, and with nothing cached the pop-up uses
        // the scene's default image, text and store URL, centred at the origin.
        var scene = new CrossPromoScene { settings = Offline }.Launch(4);
        EngineHost.Run(0.7f);
        Assert.Equal(PopUpView.State.Pushed, scene.popUp.state);
        Assert.Equal(PromotionData.Type.Rating, scene.popUp.promotionType);
        Assert.Same(scene.defaultImage, scene.popUp.imageDisplay.mainTexture);
        Assert.Equal("rate1", scene.popUp.label1.text);
        Assert.Equal(RentazaConstants.rentazaApp.storeURL, scene.popUp.button1URL);
        Assert.Equal(Vector3.zero, scene.popUp.transform.localPosition);
        Assert.True(Printed("PopUp Pop Up Pushed Rating"));
    }

    /// <summary>
    /// Each row gives a session, whether toys are present, a flag marking the promotion as already
    /// done (empty for none), and the expected pop-up type, or null when none should push. Upsell
    /// needs toys and no GAME_UNLOCKED flag.
    /// </summary>
    [Theory]
    [InlineData(4, false, "", "Rating")]
    [InlineData(4, false, "HasSubmittedRating", null)]
    [InlineData(5, false, "", null)]
    [InlineData(8, true, "", "Upsell")]
    [InlineData(8, false, "", null)]
    [InlineData(8, true, "GAME_UNLOCKED", null)]
    [InlineData(10, false, "", "Email")]
    [InlineData(10, false, "HasSubmittedEmail", null)]
    public void OneScheduledPopUpWinsAtItsSession(int session, bool toys, string doneKey, string shown)
    {
        // The done flag is stored before launch so the scheduler sees it when it chooses the
        // pop-up.
        if (doneKey != "") PlayerPrefs.SetInt(doneKey, 1);
        var scene = new CrossPromoScene { settings = Offline, withToys = toys }.Launch(session);
        EngineHost.Run(0.7f);
        // A null expected type means the pop-up must not be pushed at all.
        Assert.Equal(shown != null, scene.popUp.state == PopUpView.State.Pushed);
        if (shown != null) Assert.Equal(shown, scene.popUp.promotionType.ToString());
    }

    [Fact]
    public void TheInstantPopUpShowsOnceForANewIdFromItsSession()
    {
        // At session 2 the instant pop-up stays pulled. At session 3 it shows and stores id 7 as
        // LastInstantID, so the launch at session 5 does not show the same id again.
        var scene = new CrossPromoScene().Launch(2);
        EngineHost.Run(1.5f);
        Assert.Equal(PopUpView.State.Pulled, scene.popUp.state);

        scene.Launch(3);
        // RunUntil advances time until the condition holds or 2 seconds pass, and returns whether
        // it held.
        Assert.True(EngineHost.RunUntil(() => scene.popUp.state == PopUpView.State.Pushed, 2f));
        Assert.Equal(PromotionData.Type.Instant, scene.popUp.promotionType);
        Assert.Equal(7, PlayerPrefs.GetInt("LastInstantID"));
        Assert.False(scene.popUp.button1Object.activeSelf);

        scene.Launch(5);
        EngineHost.Run(1.5f);
        Assert.Equal(PopUpView.State.Pulled, scene.popUp.state);
    }

    [Fact]
    public void ARatingUrlButtonGoesThroughTheGateSlidesOutAndOpensTheStorePage()
    {
        var scene = new CrossPromoScene { settings = Offline }.Launch(4);
        EngineHost.Run(0.7f);
        // The tap records the rating as submitted at once, before the parental gate is answered.
        // The store page opens only after the gate passes and the slide-out finishes.
        CrossPromoScene.Tap(scene.popUp.button1Object);
        Assert.Equal(1, PlayerPrefs.GetInt(PopUpManager.HAS_SUBMITTED_RATING_KEY));
        Assert.False(Printed("[url] open"));

        scene.AnswerGate(true);
        Assert.Equal(PopUpView.State.IsPulling, scene.popUp.state);
        EngineHost.Run(0.7f);
        Assert.True(Printed("[url] open " + RentazaConstants.rentazaApp.storeURL));
        Assert.True(Printed("PopUp Rating__G Action1"));
        Assert.Equal(PopUpView.State.Pulled, scene.popUp.state);
        // When fully pulled, the pop-up rests at y -2000 with its image object turned off.
        Assert.Equal(-2000f, scene.popUp.transform.localPosition.y);
        Assert.False(scene.popUp.imageDisplay.gameObject.activeSelf);
    }

    [Fact]
    public void XAndCancelCloseWithoutAUrlAndAFailedGateKeepsThePopUp()
    {
        var scene = new CrossPromoScene { settings = Offline }.Launch(4);
        EngineHost.Run(0.7f);
        CrossPromoScene.Tap(scene.popUp.button1Object);
        // A failed gate leaves the pop-up pushed and opens no URL.
        scene.AnswerGate(false);
        EngineHost.Run(0.7f);
        Assert.Equal(PopUpView.State.Pushed, scene.popUp.state);

        CrossPromoScene.Tap(scene.xButton);
        EngineHost.Run(0.7f);
        Assert.Equal(PopUpView.State.Pulled, scene.popUp.state);
        Assert.True(Printed("PopUp Rating_ XOut"));
        Assert.False(Printed("[url] open"));

        // The submitted flag from the first tap has to be cleared, otherwise the rating pop-up
        // would not show again at session 4.
        PlayerPrefs.DeleteKey(PopUpManager.HAS_SUBMITTED_RATING_KEY);
        scene.Launch(4);
        EngineHost.Run(0.7f);
        Assert.Equal(PopUpView.State.Pushed, scene.popUp.state);
        // Button 2 is the cancel action here and logs "Cancel" rather than "XOut".
        CrossPromoScene.Tap(scene.popUp.button2Object);
        EngineHost.Run(0.7f);
        Assert.Equal(PopUpView.State.Pulled, scene.popUp.state);
        Assert.True(Printed("PopUp Rating_ Cancel"));
    }

    [Fact]
    public void TheEmailPopUpRegistersAWellFormedAddressOnly()
    {
        var scene = new CrossPromoScene { settings = Offline }.Launch(10);
        EngineHost.Run(0.7f);
        Assert.True(scene.popUp.emailInputObject.activeSelf);
        Assert.False(scene.popUp.button1Object.activeSelf);
        // The test expects this first address not to be registered, while the second one is
        // registered, swaps in the success texture and hides the submit button.
        scene.popUp.emailLabel.text = "name@website.com";
        CrossPromoScene.Tap(scene.popUp.emailSubmitObject);
        Assert.False(Printed("[email]"));

        scene.popUp.emailLabel.text = "parent@home.org";
        CrossPromoScene.Tap(scene.popUp.emailSubmitObject);
        Assert.True(Printed("[email] register parent@home.org"));
        Assert.Same(scene.popUp.emailSuccessTexture, scene.popUp.imageDisplay.mainTexture);
        Assert.False(scene.popUp.emailSubmitObject.activeSelf);
        Assert.Equal(1, PlayerPrefs.GetInt(PopUpManager.HAS_SUBMITTED_EMAIL_KEY));
    }

    [Fact]
    public void ApplePayIsDisabledSoTheUpsellBuyButtonTakesTheWebsitePath()
    {
        // The buy button logs the website path, and after the gate opens the default upsell URL.
        var scene = new CrossPromoScene { settings = Offline, withToys = true }.Launch(8);
        EngineHost.Run(0.7f);
        CrossPromoScene.Tap(scene.popUp.button1Object);
        Assert.True(Printed("Menu BuyWebsite InUIUX"));
        scene.AnswerGate(true);
        EngineHost.Run(0.2f);
        Assert.True(Printed("[url] open https://default.example/upsell"));
    }

    [Fact]
    public void TheMoreAppsButtonSlidesInWhenItsIconArrivesAndFollowsTheMenus()
    {
        var scene = new CrossPromoScene().Launch();
        EngineHost.Step();
        Transform button = scene.moreAppsButton.transform;
        // The button starts off-screen and, once its icon texture has loaded, slides by (350, 350)
        // to (-849, -603).
        Assert.Equal(new Vector3(-1199, -953, 0), button.localPosition);
        Assert.True(EngineHost.RunUntil(() => scene.moreAppsButton.iconTexture.mainTexture != null, 2f));
        EngineHost.Run(0.6f);
        Assert.Equal(new Vector3(-849, -603, 0), button.localPosition);
        Assert.True(Printed("CrossPromotion MoreAppsButtonShown"));

        bool pulled = false;
        // PullInstance runs the callback after the slide-out. PushInstanceFromExternal then brings
        // the button back to its shown position.
        MoreAppsButtonView.PullInstance(() => pulled = true);
        EngineHost.Run(0.6f);
        Assert.True(pulled);
        Assert.Equal(new Vector3(-1199, -953, 0), button.localPosition);
        MoreAppsButtonView.PushInstanceFromExternal();
        EngineHost.Run(0.6f);
        Assert.Equal(new Vector3(-849, -603, 0), button.localPosition);
    }

    [Fact]
    public void TheMoreAppsViewStacksTheDownloadedSectionsAndSlidesInAndOut()
    {
        // The play mode is stored before launch because it is read at start.
        PlayerPrefs.SetInt("PlayModeSelected", 1);
        var scene = new CrossPromoScene { withToys = true }.Launch();
        EngineHost.Run(1.5f);
        Assert.True(scene.playButton.GetComponent<Collider>().enabled);
        Assert.Equal(2, scene.hero.GetComponentsInChildren<ButtonActions>(true).Length);
        SectionView[] sections = scene.moreApps.sectionParent.GetComponentsInChildren<SectionView>(true);
        // Section y positions start at 140 and step down by 760, then by 560 twice. The first
        // section has two app buttons and the others one each.
        Assert.Equal(new[] { 140f, -620f, -1180f, -1740f }, sections.Select(v => v.transform.localPosition.y));
        Assert.Equal(new[] { 2, 1, 1, 1 }, sections.Select(v => v.GetComponentsInChildren<ButtonActions>(true).Length));
        Assert.Equal(new Color(0.21f, 0.7647f, 1f), sections[0].topBarSprite.color);
        Assert.Equal(new Color(0.601f, 0.83f, 0.22f), sections[3].topBarSprite.color);
        Assert.Equal("Words", ((BannerWithAppsSectionView)sections[0]).titleLabel.text);
        Assert.Equal(new[] { "Theater", "Sesame" }, sections[0].GetComponentsInChildren<ButtonActions>(true).Select(t => t.GetComponentInChildren<UILabel>(true).text));
        Assert.False(scene.moreApps.topBarObject.activeSelf);

        // Pushing the view hides the tray and disables the play button's collider. Pulling it
        // moves the view to y -4000 and restores both.
        MoreAppsView.PushInstance();
        EngineHost.Run(0.7f);
        Assert.Equal(MoreAppsView.State.Pushed, scene.moreApps.state);
        Assert.Equal(Vector3.zero, scene.moreApps.transform.localPosition);
        Assert.True(scene.tray.isHidden);
        Assert.False(scene.playButton.GetComponent<Collider>().enabled);
        Assert.True(Printed("CrossPromotion MoreAppsOpened_button.png"));
        Assert.Equal(600, scene.hero.GetComponentsInChildren<UITexture>(true)[0].width);
        Assert.All(sections.SelectMany(v => v.GetComponentsInChildren<ButtonActions>(true)), t => Assert.NotNull(t.GetComponent<UITexture>().mainTexture));

        MoreAppsView.PullInstance();
        EngineHost.Run(1.1f);
        Assert.Equal(MoreAppsView.State.Pulled, scene.moreApps.state);
        Assert.Equal(-4000f, scene.moreApps.transform.localPosition.y);
        Assert.False(scene.tray.isHidden);
        Assert.True(scene.playButton.GetComponent<Collider>().enabled);
        Assert.True(Printed("CrossPromotion MoreAppsClosed"));
    }

    [Fact]
    public void TappingAnAppLogsItGoesThroughTheGateAndOpensItsLink()
    {
        var scene = new CrossPromoScene().Launch();
        EngineHost.Run(1.5f);
        MoreAppsView.PushInstance();
        EngineHost.Run(0.7f);
        // The first button under the section parent is Theater, the first app of the first
        // section.
        ButtonActions theater = scene.moreApps.sectionParent.GetComponentsInChildren<ButtonActions>(true)[0];
        CrossPromoScene.Tap(theater.gameObject);
        // The tap is logged once before the gate and again with a "_G" suffix after the gate
        // passes, and only then does the link open.
        Assert.True(Printed("CrossPromotion icon.png ToyUnknown 1"));
        Assert.False(Printed("[url] open"));
        scene.AnswerGate(true);
        EngineHost.Run(0.2f);
        Assert.True(Printed("CrossPromotion icon.png_G ToyUnknown 1"));
        Assert.True(Printed("[url] open https://store.example/theater"));
    }

    /// <summary>
    /// Opens the tray and answers its math check. The equation text is split on spaces, and the
    /// operands at positions 0 and 2 are multiplied; for example, "6 x 7" gives 42, which sends
    /// HandleCalculator4Press, then HandleCalculator2Press, then enter.
    /// </summary>
    void OpenTrayAndPassTheMath(CrossPromoScene scene)
    {
        scene.tray.HandlePanelOpenCloseButtonOnPress();
        string[] parts = scene.tray.labelMathEquation.text.Split(' ');
        foreach (char digit in (int.Parse(parts[0]) * int.Parse(parts[2])).ToString())
            scene.tray.SendMessage("HandleCalculator" + digit + "Press");
        scene.tray.HandleCalculatorEnterPress();
    }

    [Fact]
    public void ThePromoSideBarShowsPastTheSettingsMathAndHidesWithTheTray()
    {
        // The side bar texts come from the downloaded data. The bar stays hidden until the tray's
        // math is passed, then shows at x -600, and closing the tray hides it again at x -700.
        var scene = new CrossPromoScene().Launch();
        EngineHost.Run(0.5f);
        Assert.Equal("Doctor works best with Rentaza Words", scene.sideBar.title.text);
        Assert.Equal("Spell with real toy letters instead of tapping the screen.", scene.sideBar.description.text);
        Assert.False(scene.sideBar.gameObject.activeSelf);

        OpenTrayAndPassTheMath(scene);
        EngineHost.Run(0.6f);
        Assert.True(scene.sideBar.gameObject.activeSelf);
        Assert.Equal(-600f, scene.sideBar.transform.localPosition.x);

        scene.tray.HandlePanelOpenCloseButtonOnPress();
        EngineHost.Run(0.6f);
        Assert.False(scene.sideBar.gameObject.activeSelf);
        Assert.Equal(-700f, scene.sideBar.transform.localPosition.x);
    }

    [Fact]
    public void TheSideBarStaysHiddenWhenTheDataDisablesIt()
    {
        // With offline data the side bar never shows, even though the settings panel is open.
        var scene = new CrossPromoScene { settings = Offline }.Launch();
        EngineHost.Run(0.5f);
        OpenTrayAndPassTheMath(scene);
        EngineHost.Run(0.6f);
        Assert.False(scene.sideBar.gameObject.activeSelf);
        Assert.True(scene.tray.panelSettingsContainer.activeSelf);
    }

    [Fact]
    public void TestKeysShowAPopUpCloseItAndOpenAndCloseMoreApps()
    {
        var scene = new CrossPromoScene().Launch();
        EngineHost.Run(1.5f);
        // U pushes the upsell pop-up with the downloaded URL and P pulls it. After that, E leaves
        // the pop-up pulled. M and N push and pull the more-apps view.
        EngineHost.PressKey(KeyCode.U);
        EngineHost.Run(0.6f);
        Assert.Equal(PromotionData.Type.Upsell, scene.popUp.promotionType);
        Assert.Equal("https://shop.example/buy", scene.popUp.button1URL); // the downloaded info
        EngineHost.PressKey(KeyCode.P);
        EngineHost.Run(0.6f);
        Assert.Equal(PopUpView.State.Pulled, scene.popUp.state);
        EngineHost.PressKey(KeyCode.E);
        EngineHost.Run(0.6f);
        Assert.Equal(PopUpView.State.Pulled, scene.popUp.state);

        EngineHost.PressKey(KeyCode.M);
        EngineHost.Run(0.6f);
        Assert.Equal(MoreAppsView.State.Pushed, scene.moreApps.state);
        EngineHost.PressKey(KeyCode.N);
        EngineHost.Run(1.1f);
        Assert.Equal(MoreAppsView.State.Pulled, scene.moreApps.state);
    }

    [Fact]
    public void PopUpTestKeysDoNothingWhenKeyboardTestingIsOff()
    {
        // Switching off the keyboard-testing flag in the settings text makes the R key leave the
        // pop-up pulled.
        var scene = new CrossPromoScene { settings = Offline.Replace("\"use-keyboard-testing\": true", "\"use-keyboard-testing\": false") }.Launch();
        EngineHost.Step();
        EngineHost.PressKey(KeyCode.R);
        EngineHost.Run(0.6f);
        Assert.Equal(PopUpView.State.Pulled, scene.popUp.state);
    }
}
