using System.IO;
using System.Linq;
using Rentaza.CrossPromo;
using UnityEngine;
using Xunit;

public class CrossPromoTests : EngineTest
{
    public CrossPromoTests()
    {
        if (Directory.Exists(CacheManager.CACHE_PATH)) Directory.Delete(CacheManager.CACHE_PATH, true);
    }

    static string Offline { get { return CrossPromoScene.SettingsText("missing"); } }

    [Fact]
    public void DownloadUsesTheStoreSettingsAndTheDrawnGroupAndKeepsTheDataForAReload()
    {
        var scene = new CrossPromoScene { settings = Offline, storeSettings = CrossPromoScene.SettingsText("data") }.Launch();
        EngineHost.Run(0.1f);

        Assert.EndsWith("/stubs/CrossPromoServer/data/", Settings.BASE_URL);
        Assert.StartsWith("file://", Settings.IMAGE_BASE_URL);
        string group = "abcd"[PlayerPrefs.GetInt("Test Number")].ToString();
        Assert.True(Printed("CrossPromotion TestGroup " + group));
        Assert.Equal("abcd".IndexOf(group) + 1, scene.data.testID);
        Assert.Equal("https://store.example/new-" + group, scene.data.instantPromotion.downloadedInfo.button2URL);
        Assert.True(scene.data.dataHasDownloaded);

        // the server is gone, but a reloaded scene parses the text kept from this run
        scene.storeSettings = Offline;
        Application.LoadLevel("menu");
        EngineHost.Run(0.1f);
        Assert.True(scene.data.dataHasDownloaded);
        Assert.False(scene.data.dataDownloadHasFailed);
        Assert.Equal("abcd".IndexOf(group) + 1, scene.data.testID);
    }

    [Fact]
    public void DataSeedsDefaultsSavesTheDownloadedValuesAndFetchesImagesWhileAllowed()
    {
        var scene = new CrossPromoScene().Launch();
        Assert.Equal(4, scene.data.ratingSession);
        Assert.Equal(10, PlayerPrefs.GetInt("EmailSession"));
        Assert.False(scene.data.showMoreApps);

        scene.textures.allowDownload = false;
        EngineHost.Run(0.5f);
        Assert.True(scene.data.dataHasDownloaded);
        Assert.Equal(2, PlayerPrefs.GetInt("RatingSession"));
        Assert.Equal("True", PlayerPrefs.GetString("ShowMoreAppsEnabled"));
        Assert.Null(scene.data.moreAppsButtonData.imageTexture);

        scene.textures.allowDownload = true;
        EngineHost.Run(1f);
        Assert.Equal(2, scene.data.moreAppsButtonData.imageTexture.width);
        Assert.All(scene.data.heroSection.apps.Where(a => a.enabled), a => Assert.Equal(4, a.imageTexture.width));
        Assert.Null(scene.data.heroSection.apps.Single(a => !a.enabled).imageTexture);
        Assert.Equal(3, scene.data.rateUsPromotion.downloadedInfo.imageTexture.height);
    }

    [Fact]
    public void DataIsInOnlyWhenBothPartsAreAndOnlyAMainFailureSetsTheFlag()
    {
        var scene = new CrossPromoScene();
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
    public void NewerPromotionsAreCachedAndLoadedOnTheNextLaunch()
    {
        var scene = new CrossPromoScene().Launch(3);
        EngineHost.Run(1f);
        Assert.True(File.Exists(CacheManager.CACHE_PATH + "/rate.png"));
        Assert.True(File.Exists(CacheManager.CACHE_PATH + "/email.png"));
        Assert.False(File.Exists(CacheManager.CACHE_PATH + "/instant.png"));
        Assert.Equal(2, PlayerPrefs.GetInt("rate_i"));

        scene.settings = Offline;
        scene.Launch(3);
        EngineHost.Step();
        PromotionData.Info cached = scene.data.rateUsPromotion.cachedInfo;
        Assert.True(cached.shouldUse);
        Assert.Equal(4, cached.imageTexture.width);
        Assert.Equal("RateUs", cached.button1Text);
        Assert.Equal(PopUpView.DisplayMode.PayAndURL, scene.data.upsellPromotion.cachedInfo.displayMode);
    }

    [Fact]
    public void ACachedPromotionIsNotSavedAgainUnlessItsIdIsNewer()
    {
        var scene = new CrossPromoScene().Launch(3);
        EngineHost.Run(1f);
        File.Delete(CacheManager.CACHE_PATH + "/rate.png");
        scene.Launch(3);
        EngineHost.Run(1f);
        Assert.False(File.Exists(CacheManager.CACHE_PATH + "/rate.png"));
        Assert.False(scene.data.rateUsPromotion.cachedInfo.shouldUse);
    }

    [Fact]
    public void TheRatingPopUpShowsAtItsSessionWithTheDefaultInfoWhenNothingIsCached()
    {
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
        if (doneKey != "") PlayerPrefs.SetInt(doneKey, 1);
        var scene = new CrossPromoScene { settings = Offline, withToys = toys }.Launch(session);
        EngineHost.Run(0.7f);
        Assert.Equal(shown != null, scene.popUp.state == PopUpView.State.Pushed);
        if (shown != null) Assert.Equal(shown, scene.popUp.promotionType.ToString());
    }

    [Fact]
    public void TheInstantPopUpShowsOnceForANewIdFromItsSession()
    {
        var scene = new CrossPromoScene().Launch(2);
        EngineHost.Run(1.5f);
        Assert.Equal(PopUpView.State.Pulled, scene.popUp.state);

        scene.Launch(3);
        Assert.True(EngineHost.RunUntil(() => scene.popUp.state == PopUpView.State.Pushed, 2f));
        Assert.Equal(PromotionData.Type.Instant, scene.popUp.promotionType);
        Assert.Equal(7, PlayerPrefs.GetInt("LastInstantID"));
        Assert.False(scene.popUp.button1Object.activeSelf);

        scene.Launch(5);
        EngineHost.Run(1.5f);
        Assert.Equal(PopUpView.State.Pulled, scene.popUp.state);
    }
}
