/*
 * Persists pop-up promotion data across sessions. Ids, texts, links, display mode and image size
 * go into PlayerPrefs under each promotion's prefsKey plus a suffix, and images go to PNG files
 * under CACHE_PATH. Start creates the folder, collects the rate-us, upsell and email promotions,
 * loads their cached info and then sets cacheHasLoaded. Only after that flag does Update poll each
 * promotion, saving it once its downloaded texture appears. The public texture helpers let other
 * code store and load images by a relative path.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

namespace Rentaza.CrossPromo
{
	public class CacheManager : MonoBehaviour
	{
		// This class will save/load:
		// - The last download pop ups data to playerprefs/json file
		// - If those downloads image textures exist... save, load
		// - All non pop up apps

		#region Keys
		private const string ID_PREF_SUFFIX = "_i";
		private const string WIDTH_PREF_SUFFIX = "_w";
		private const string HEIGHT_PREF_SUFFIX = "_h";
		private const string BUTTON_1_TEXT_SUFFIX = "_t1";
		private const string BUTTON_2_TEXT_SUFFIX = "_t2";
		private const string BUTTON_1_LINK_SUFFIX = "_l1";
		private const string BUTTON_2_LINK_SUFFIX = "_l2";
		private const string DISPLAY_SUFFIX = "_d";
		private const string IMAGE_URL_SUFFIX = "_iu";
		#endregion

		public CrossPromoData crossPromoData;

		/// <summary>
		/// Filled in Start; Update walks it only after LoadPopUpCache, also run from Start, has set
		/// cacheHasLoaded.
		/// </summary>
		private List<PromotionData> promotionList = new List<PromotionData> ();

		#region Properties
		public static string CACHE_PATH
		{
			get
			{
				// Every relative path given to the load and save methods is joined under this
				// folder with a slash.
				return Application.persistentDataPath + "/CacheManager";
			}
		}
		#endregion

		private void Start ()
		{
			// Directory.CreateDirectory does nothing when the folder already exists, so running it
			// on every start is harmless.
			Directory.CreateDirectory (CACHE_PATH);

			promotionList.Add (crossPromoData.rateUsPromotion);
			promotionList.Add (crossPromoData.upsellPromotion);
			promotionList.Add (crossPromoData.emailPromotion);

			LoadPopUpCache ();
		}

		private void Update ()
		{
			if (crossPromoData.cacheHasLoaded)
			{
				foreach (PromotionData theData in promotionList)
				{
					// hasCachedDownload is set after the save call whether or not it wrote
					// anything, so a promotion is not retried by this loop.
					if (!theData.hasCachedDownload && theData.downloadedInfo.imageTexture != null)
					{
						Debug.Log ("Save promotion data to cache");
						SaveDownloadedPromotionDataToCache (theData);
						theData.hasCachedDownload = true;
					}
				}
			}
		}

		public bool ImageDoesExist (string thePath)
		{
			string theFullPath = CACHE_PATH + "/" + thePath;

			if (File.Exists (theFullPath))
			{
				return true;
			}

			return false;
		}

		#region Load
		private void LoadPopUpCache ()
		{
			LoadPromotionDataFromCache (crossPromoData.rateUsPromotion);
			LoadPromotionDataFromCache (crossPromoData.upsellPromotion);
			LoadPromotionDataFromCache (crossPromoData.emailPromotion);
			crossPromoData.cacheHasLoaded = true;
		}

		private void LoadPromotionDataFromCache (PromotionData thePromotionData)
		{
			PromotionData.Info theInfo = thePromotionData.cachedInfo;

			// Missing keys read as 0 or an empty string, so on a first run the id is 0 and the
			// width is 0, which leaves shouldUse false.
			theInfo.id = PlayerPrefs.GetInt (thePromotionData.prefsKey + ID_PREF_SUFFIX);
			theInfo.button1Text = PlayerPrefs.GetString (thePromotionData.prefsKey + BUTTON_1_TEXT_SUFFIX);
			theInfo.button2Text = PlayerPrefs.GetString (thePromotionData.prefsKey + BUTTON_2_TEXT_SUFFIX);
			theInfo.button1URL = PlayerPrefs.GetString (thePromotionData.prefsKey + BUTTON_1_LINK_SUFFIX);
			theInfo.button2URL = PlayerPrefs.GetString (thePromotionData.prefsKey + BUTTON_2_LINK_SUFFIX);
			theInfo.displayMode = (PopUpView.DisplayMode)PlayerPrefs.GetInt (thePromotionData.prefsKey + DISPLAY_SUFFIX);
			theInfo.imageURL = PlayerPrefs.GetString (thePromotionData.prefsKey + IMAGE_URL_SUFFIX);

			int theWidth = PlayerPrefs.GetInt (thePromotionData.prefsKey + WIDTH_PREF_SUFFIX);
			int theHeight = PlayerPrefs.GetInt (thePromotionData.prefsKey + HEIGHT_PREF_SUFFIX);

			// A texture is read only when both stored dimensions are positive; a null result from
			// LoadTexture, as on a read failure, also turns shouldUse off.
			if (theWidth > 0 && theHeight > 0)
			{
				theInfo.imageTexture = LoadTexture (theWidth, theHeight, thePromotionData.cachePath);

				if (theInfo.imageTexture == null)
				{
					theInfo.shouldUse = false;
				}
				else
				{
					theInfo.shouldUse = true;
				}
			}
			else
			{
				theInfo.shouldUse = false;
			}
		}
		#endregion

		#region Save
		private void SaveDownloadedPromotionDataToCache (PromotionData thePromotionData)
		{
			PromotionData.Info theInfo = thePromotionData.downloadedInfo;

			// Nothing is written unless the downloaded info is marked usable and already holds its
			// texture.
			if (!theInfo.shouldUse)
			{
				return;
			}

			if (theInfo.imageTexture == null)
			{
				return;
			}

			// The downloaded id is not newer than the cached
			if (thePromotionData.downloadedInfo.id <= thePromotionData.cachedInfo.id)
			{
				// The test uses <=, so equal ids also skip: a downloaded id of 5 against a cached
				// 5 keeps the old entry.
				return;
			}

			// The width and height written here are what LoadPromotionDataFromCache needs to be
			// positive before it reads the PNG back.
			PlayerPrefs.SetInt (thePromotionData.prefsKey + ID_PREF_SUFFIX, theInfo.id);
			PlayerPrefs.SetString (thePromotionData.prefsKey + BUTTON_1_TEXT_SUFFIX, theInfo.button1Text);
			PlayerPrefs.SetString (thePromotionData.prefsKey + BUTTON_2_TEXT_SUFFIX, theInfo.button2Text);
			PlayerPrefs.SetString (thePromotionData.prefsKey + BUTTON_1_LINK_SUFFIX, theInfo.button1URL);
			PlayerPrefs.SetString (thePromotionData.prefsKey + BUTTON_2_LINK_SUFFIX, theInfo.button2URL);
			PlayerPrefs.SetString (thePromotionData.prefsKey + IMAGE_URL_SUFFIX, theInfo.imageURL);
			PlayerPrefs.SetInt (thePromotionData.prefsKey + WIDTH_PREF_SUFFIX, theInfo.imageTexture.width);
			PlayerPrefs.SetInt (thePromotionData.prefsKey + HEIGHT_PREF_SUFFIX, theInfo.imageTexture.height);
			PlayerPrefs.SetInt (thePromotionData.prefsKey + DISPLAY_SUFFIX, (int)theInfo.displayMode);
			// Passes false because the dimensions were just stored under prefsKey; passing true
			// would key them by the file path instead.
			SaveTexture (theInfo.imageTexture, thePromotionData.cachePath, false);
		}

		public void SaveTexture (Texture2D theTexture, string thePath, bool shouldSaveDimensions)
		{
			// The file always holds PNG bytes, whatever format the texture had in memory.
			byte[] theBytes = theTexture.EncodeToPNG ();
			string theFullPath = CACHE_PATH + "/" + thePath;
			File.WriteAllBytes (theFullPath, theBytes);

			// Save dimensions
			if (shouldSaveDimensions)
			{
				// Keyed by the relative path, the same keys
				// LoadTextureWithDimensionsFromPlayerPrefs reads.
				PlayerPrefs.SetInt (thePath + WIDTH_PREF_SUFFIX, theTexture.width);
				PlayerPrefs.SetInt (thePath + HEIGHT_PREF_SUFFIX, theTexture.height);
			}
		}
		#endregion

		#region Texture Loading
		/// <summary>
		/// Pairs with SaveTexture called with shouldSaveDimensions true, since it reads the width
		/// and height stored under that same path.
		/// </summary>
		public Texture2D LoadTextureWithDimensionsFromPlayerPrefs (string thePath)
		{
			int theWidth = PlayerPrefs.GetInt (thePath + WIDTH_PREF_SUFFIX);
			int theHeight = PlayerPrefs.GetInt (thePath + HEIGHT_PREF_SUFFIX);

			return LoadTexture (theWidth, theHeight, thePath);
		}

		public Texture2D LoadTexture (int theWidth, int theHeight, string thePath)
		{
			string theFullPath = CACHE_PATH + "/" + thePath;
			byte[] theBytes;

			// Any read failure, such as a missing file, gives null instead of an exception;
			// LoadPromotionDataFromCache treats null as no usable image.
			try
			{
				theBytes = File.ReadAllBytes (theFullPath);
			}
			catch
			{
				Debug.Log ("ERROR WITH READING TEXTURE");
				return null;
			}

			// LoadImage resizes the texture to the decoded PNG, so the width and height given here
			// are only initial values.
			Texture2D theTexture = new Texture2D (theWidth, theHeight, TextureFormat.RGBA32, false);
			theTexture.LoadImage (theBytes);
			theTexture.filterMode = FilterMode.Bilinear;
			return theTexture;
		}
		#endregion
	}
}
