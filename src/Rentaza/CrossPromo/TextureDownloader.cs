using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Rentaza.CrossPromo
{
    /// <summary>
    /// Loads the images named in the downloaded data from the image base URL, one at a time: first
    /// the pop-up promotions', then the more apps button's, the hero apps' and each section's apps'.
    /// App images are saved to the cache folder and read from there when they exist. Works only
    /// while enabled (see CrossPromoData.HoldDownloads) and allowDownload is set; what is left
    /// waits until then.
    /// </summary>
    public class TextureDownloader : MonoBehaviour
    {
        private static TextureDownloader _instance;

        public CrossPromoData crossPromoData;
        public CacheManager cacheManager;

        public bool allowDownload = true;

        private bool isDownloading;
        /// <summary>
        /// Each image is tried once per run, so a missing file is not asked for every frame.
        /// </summary>
        private HashSet<object> triedImages = new HashSet<object> ();

        #region Properties
        public static TextureDownloader instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType<TextureDownloader> ();
                }
                return _instance;
            }
        }
        #endregion

        #region Unity Functions
        private void Update ()
        {
            if (!allowDownload || isDownloading)
            {
                return;
            }

            if (crossPromoData.promotionDataHasDownloaded)
            {
                PromotionData[] thePromotions = { crossPromoData.rateUsPromotion, crossPromoData.upsellPromotion, crossPromoData.instantPromotion, crossPromoData.emailPromotion };
                foreach (PromotionData thePromotion in thePromotions)
                {
                    PromotionData.Info theInfo = thePromotion.downloadedInfo;
                    if (theInfo.shouldUse && theInfo.imageTexture == null && !string.IsNullOrEmpty (theInfo.imageURL) && !triedImages.Contains (theInfo))
                    {
                        triedImages.Add (theInfo);
                        StartCoroutine (DownloadTexture (theInfo.imageURL, delegate (Texture2D theTexture)
                        {
                            theInfo.imageTexture = theTexture;
                        }));
                        return;
                    }
                }
            }

            if (crossPromoData.mainDataHasDownloaded)
            {
                foreach (AppData theApp in AppsWithImages ())
                {
                    if (theApp.enabled && theApp.imageTexture == null && !string.IsNullOrEmpty (theApp.imageURL) && !triedImages.Contains (theApp))
                    {
                        triedImages.Add (theApp);
                        LoadAppTexture (theApp);
                        return;
                    }
                }
            }
        }
        #endregion

        private IEnumerable<AppData> AppsWithImages ()
        {
            yield return crossPromoData.moreAppsButtonData;

            foreach (AppData theApp in crossPromoData.heroSection.apps)
            {
                yield return theApp;
            }

            foreach (SectionData theSection in crossPromoData.appSections)
            {
                foreach (AppData theApp in theSection.apps)
                {
                    yield return theApp;
                }
            }
        }

        /// <summary>
        /// Reads the app's image from the cache, or downloads it and caches it.
        /// </summary>
        private void LoadAppTexture (AppData theApp)
        {
            // The cache file is named after the image URL, flattened into the cache folder.
            string theCachePath = theApp.imageURL.Replace ('/', '_');

            if (cacheManager != null && cacheManager.ImageDoesExist (theCachePath))
            {
                theApp.imageTexture = cacheManager.LoadTextureWithDimensionsFromPlayerPrefs (theCachePath);
                if (theApp.imageTexture != null)
                {
                    return;
                }
            }

            StartCoroutine (DownloadTexture (theApp.imageURL, delegate (Texture2D theTexture)
            {
                theApp.imageTexture = theTexture;
                if (cacheManager != null)
                {
                    cacheManager.SaveTexture (theTexture, theCachePath, true);
                }
            }));
        }

        #region Download
        private IEnumerator DownloadTexture (string theImageURL, System.Action<Texture2D> onLoaded)
        {
            isDownloading = true;

            WWW theWWW = new WWW (Settings.IMAGE_BASE_URL + theImageURL);
            yield return theWWW;

            if (string.IsNullOrEmpty (theWWW.error))
            {
                Texture2D theTexture = new Texture2D (2, 2, TextureFormat.RGBA32, false);
                // LoadImage replaces the size with the decoded image's.
                if (theTexture.LoadImage (theWWW.bytes))
                {
                    theTexture.filterMode = FilterMode.Bilinear;
                    onLoaded (theTexture);
                }
                else
                {
                    Debug.Log ("Not an image: " + theImageURL);
                }
            }
            else
            {
                Debug.Log (theWWW.error);
            }

            isDownloading = false;
        }
        #endregion
    }
}
