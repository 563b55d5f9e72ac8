using UnityEngine;
using System;
using SimpleJSON;

namespace Rentaza.CrossPromo
{
    /// <summary>
    /// Fills CrossPromoData from the downloaded main and promotion JSON. Names are kebab-case as in
    /// the settings file; enum values are given by name in any case, dashes allowed ("two-urls",
    /// "TwoURLs", "words-education").
    ///
    /// Main data: test-id, email-session, rating-session, upsell-session, instant-min-session,
    /// more-apps-toys-order-auto, promo-side-bar, show-more-apps, more-apps-button (an app),
    /// hero and each of sections (type, title, toy-type, apps). An app: enabled, display-name,
    /// image-url, link-url, description, app-id, app-type.
    /// Promotion data: rating, upsell, instant, email, each with id, should-use, display-mode,
    /// image-url, button1-text, button2-text, button1-url, button2-url.
    /// </summary>
    public class DataParser : MonoBehaviour
    {
        public CrossPromoData crossPromoData;

        #region Main Data
        public void CreateCrossPromoDataFromJSON (string theJSONString)
        {
            JSONNode theJSON = JSON.Parse (theJSONString);

            if (theJSON == null)
            {
                Debug.Log ("Cross promo data is not JSON");
                crossPromoData.dataDownloadHasFailed = true;
                return;
            }

            // Only the settings present replace the ones kept in PlayerPrefs from earlier runs.
            if (HasValue (theJSON, "test-id"))
            {
                crossPromoData.testID = theJSON ["test-id"].AsInt;
                Analytics.LogTestID (crossPromoData.testID);
            }

            if (HasValue (theJSON, "email-session"))
            {
                crossPromoData.SetEmailSession (theJSON ["email-session"].AsInt);
            }

            if (HasValue (theJSON, "rating-session"))
            {
                crossPromoData.SetRatingSession (theJSON ["rating-session"].AsInt);
            }

            if (HasValue (theJSON, "upsell-session"))
            {
                crossPromoData.SetUpsellSession (theJSON ["upsell-session"].AsInt);
            }

            if (HasValue (theJSON, "instant-min-session"))
            {
                crossPromoData.SetInstantMinSession (theJSON ["instant-min-session"].AsInt);
            }

            if (HasValue (theJSON, "more-apps-toys-order-auto"))
            {
                crossPromoData.SetMoreAppsToysOrderAuto (theJSON ["more-apps-toys-order-auto"].AsBool);
            }

            if (HasValue (theJSON, "promo-side-bar"))
            {
                crossPromoData.SetPromoSideBar (theJSON ["promo-side-bar"].AsBool);
            }

            if (HasValue (theJSON, "show-more-apps"))
            {
                crossPromoData.SetShowMoreApps (theJSON ["show-more-apps"].AsBool);
            }

            crossPromoData.moreAppsButtonData = CreateAppData (theJSON ["more-apps-button"]);
            crossPromoData.heroSection = CreateSectionData (theJSON ["hero"]);

            crossPromoData.appSections.Clear ();
            JSONNode theSections = theJSON ["sections"];
            for (int i = 0; i < theSections.Count; i++)
            {
                SectionData.Type theType;
                // A section of unknown type has no view to show it, so it is left out.
                if (!TryParseEnum (theSections [i] ["type"].Value, out theType))
                {
                    Debug.Log ("Unknown section type " + theSections [i] ["type"].Value);
                    continue;
                }

                SectionData theSection = CreateSectionData (theSections [i]);
                theSection.type = theType;
                crossPromoData.appSections.Add (theSection);
            }

            crossPromoData.mainDataHasDownloaded = true;
        }

        private SectionData CreateSectionData (JSONNode theNode)
        {
            SectionData theSection = new SectionData ();
            theSection.title = theNode ["title"].Value;
            TryParseEnum (theNode ["toy-type"].Value, out theSection.toyType);

            JSONNode theApps = theNode ["apps"];
            for (int i = 0; i < theApps.Count; i++)
            {
                theSection.apps.Add (CreateAppData (theApps [i]));
            }

            return theSection;
        }

        private AppData CreateAppData (JSONNode theNode)
        {
            AppData theApp = new AppData ();

            // Without the key the app keeps its default, enabled.
            if (HasValue (theNode, "enabled"))
            {
                theApp.enabled = theNode ["enabled"].AsBool;
            }

            theApp.displayName = theNode ["display-name"].Value;
            theApp.imageURL = theNode ["image-url"].Value;
            theApp.linkURL = theNode ["link-url"].Value;
            theApp.description = theNode ["description"].Value;
            theApp.appID = theNode ["app-id"].Value;
            TryParseEnum (theNode ["app-type"].Value, out theApp.appType);
            return theApp;
        }
        #endregion

        #region Promotion Data
        public void CreatePromotionDataFromJSON (string theJSONString)
        {
            JSONNode theJSON = JSON.Parse (theJSONString);

            if (theJSON == null)
            {
                Debug.Log ("Promotion data is not JSON");
                return;
            }

            // A promotion missing from the file reads should-use as false and is not shown.
            crossPromoData.rateUsPromotion.downloadedInfo = CreatePromotionInfo (theJSON ["rating"]);
            crossPromoData.upsellPromotion.downloadedInfo = CreatePromotionInfo (theJSON ["upsell"]);
            crossPromoData.instantPromotion.downloadedInfo = CreatePromotionInfo (theJSON ["instant"]);
            crossPromoData.emailPromotion.downloadedInfo = CreatePromotionInfo (theJSON ["email"]);

            crossPromoData.promotionDataHasDownloaded = true;
        }

        private PromotionData.Info CreatePromotionInfo (JSONNode theNode)
        {
            PromotionData.Info theInfo = new PromotionData.Info ();
            theInfo.id = theNode ["id"].AsInt;
            theInfo.shouldUse = theNode ["should-use"].AsBool;
            TryParseEnum (theNode ["display-mode"].Value, out theInfo.displayMode);
            theInfo.imageURL = theNode ["image-url"].Value;
            theInfo.button1Text = theNode ["button1-text"].Value;
            theInfo.button2Text = theNode ["button2-text"].Value;
            theInfo.button1URL = theNode ["button1-url"].Value;
            theInfo.button2URL = theNode ["button2-url"].Value;
            return theInfo;
        }
        #endregion

        #region Helpers
        private static bool HasValue (JSONNode theNode, string theKey)
        {
            return !string.IsNullOrEmpty (theNode [theKey].Value);
        }

        /// <summary>
        /// Gives the enum's zero value when the text names none of its values.
        /// </summary>
        private static bool TryParseEnum<T> (string theValue, out T theResult) where T : struct
        {
            string theName = (theValue ?? string.Empty).Replace ("-", string.Empty);
            return Enum.TryParse<T> (theName, true, out theResult);
        }
        #endregion
    }
}
