/*
 * Fetches the cross-promotion JSON at start-up and passes it to dataParser. Start first reads a
 * settings file, chosen per store, into the static Settings values. It then builds the main and
 * promotion URLs from either the test paths or one of four groups fixed per install in
 * PlayerPrefs. Each JSON text that downloads without error is kept in a static string, so a later
 * Start in the same run parses it instead of downloading again. A failed main download sets
 * crossPromoData.dataDownloadHasFailed; a failed promotion download is only logged.
 */
using UnityEngine;
using UnityEngine.Serialization;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using System;
using Object = UnityEngine.Object;

namespace Rentaza.CrossPromo
{
	public class DataDownloader : MonoBehaviour
	{
		private const string TEST_NUMBER_KEY = "Test Number";

		/// <summary>
		/// FormerlySerializedAs keeps values saved under the old field name settingsData, a name
		/// now used by the property below.
		/// </summary>
		[FormerlySerializedAs ("settingsData")]
		public TextAsset defaultSettingsData;
		public List<StoreSettingsData> storesSettingsData;
		public DataParser dataParser;

		public CrossPromoData crossPromoData;

		private WWW jsonWWW;
		private WWW promotionWWW;

		/// <summary>
		/// Static, so these strings outlive this component and are still there when a new
		/// DataDownloader starts later in the same run.
		/// </summary>
		private static string savedMainDataString;
		private static string savedPromotionDataString;

		/// <summary>
		/// Returns the first entry whose store matches the current one; with no list or no match it
		/// falls back to the default file.
		/// </summary>
		public TextAsset settingsData {
			get {
				if(storesSettingsData != null) {
					foreach(StoreSettingsData d in storesSettingsData) {
						if(d.store == StoreSelection.store)
							return d.settingsData;
					}
				}

				return defaultSettingsData;
			}
		}

		private void LoadSettingsData ()
		{
			Debug.Log ("Load Settings Data");
			// Keys missing from the JSON read as false or as an empty string, so an absent entry
			// turns a feature off or leaves a path blank.
			JSONNode theJSON = JSON.Parse (settingsData.text);
			Settings.USE_TEST_DATA_PATH = theJSON ["use-test-data-path"].AsBool;
			Settings.USE_KEYBOARD_TESTING = theJSON ["use-keyboard-testing"].AsBool;
			Settings.USE_POP_UPS_TABLET = theJSON ["use-popups-tablet"].AsBool;
			Settings.USE_POP_UPS_PHONE = theJSON ["use-popups-phone"].AsBool;
			Settings.USE_MORE_APPS_TABLET = theJSON ["use-more-apps-tablet"].AsBool;
			Settings.USE_MORE_APPS_PHONE = theJSON ["use-more-apps-phone"].AsBool;
			Settings.BASE_URL = theJSON ["base-url"].Value;
			Settings.IMAGE_BASE_URL = theJSON ["image-base-url"].Value;
			Settings.TEST_DATA_PATH = theJSON ["test-data-path"].Value;
			Settings.A_DATA_PATH = theJSON ["a-data-path"].Value;
			Settings.B_DATA_PATH = theJSON ["b-data-path"].Value;
			Settings.C_DATA_PATH = theJSON ["c-data-path"].Value;
			Settings.D_DATA_PATH = theJSON ["d-data-path"].Value;
			Settings.PROMOTIONS_TEST_DATA_PATH = theJSON ["promo-test-data-path"].Value;
			Settings.PROMOTIONS_A_DATA_PATH = theJSON ["promo-a-data-path"].Value;
			Settings.PROMOTIONS_B_DATA_PATH = theJSON ["promo-b-data-path"].Value;
			Settings.PROMOTIONS_C_DATA_PATH = theJSON ["promo-c-data-path"].Value;
			Settings.PROMOTIONS_D_DATA_PATH = theJSON ["promo-d-data-path"].Value;
		}

		#region Unity Functions
		private void Start ()
		{
			LoadSettingsData ();

			// The test path is the default; the grouped URL replaces it only when
			// USE_TEST_DATA_PATH is false.
			string theURL = Settings.BASE_URL + Settings.TEST_DATA_PATH;
			if (!Settings.USE_TEST_DATA_PATH)
			{
				theURL = GetMainDataURL ();
			}

			// A string kept from an earlier download in this run is parsed directly, skipping the
			// request.
			if (!string.IsNullOrEmpty (savedMainDataString))
			{
				dataParser.CreateCrossPromoDataFromJSON (savedMainDataString);
			}
			else
			{
				StartCoroutine (DownloadJSONFile (theURL));
			}

			theURL = Settings.BASE_URL + Settings.PROMOTIONS_TEST_DATA_PATH;
			if (!Settings.USE_TEST_DATA_PATH)
			{
				theURL = GetPromotionDataURL ();
			}

			if (!string.IsNullOrEmpty (savedPromotionDataString))
			{
				dataParser.CreatePromotionDataFromJSON (savedPromotionDataString);
			}
			else
			{
				StartCoroutine (DownloadPromotionJSONFile (theURL));	
			}
		}
		#endregion

		private string GetMainDataURL ()
		{
			string theURL = Settings.BASE_URL + Settings.A_DATA_PATH;
			
			// The group is drawn once per install; Random.Range(0, 4) with ints yields 0 to 3, one
			// value for each case below.
			if (!PlayerPrefs.HasKey (TEST_NUMBER_KEY))
			{
				int theTestNumber = UnityEngine.Random.Range (0, 4);
				PlayerPrefs.SetInt (TEST_NUMBER_KEY, theTestNumber);
			}
			
			// The group is sent to analytics on every call, not only when it is first drawn.
			int theNumber = PlayerPrefs.GetInt (TEST_NUMBER_KEY);
			
			// Any other stored number matches no case and keeps the A path set above.
			switch (theNumber)
			{
			case 0:
				theURL = Settings.BASE_URL + Settings.A_DATA_PATH;
				Analytics.LogTestGroup ("a");
				break;
			case 1:
				theURL = Settings.BASE_URL + Settings.B_DATA_PATH;
				Analytics.LogTestGroup ("b");
				break;
			case 2:
				theURL = Settings.BASE_URL + Settings.C_DATA_PATH;
				Analytics.LogTestGroup ("c");
				break;
			case 3:
				theURL = Settings.BASE_URL + Settings.D_DATA_PATH;
				Analytics.LogTestGroup ("d");
				break;
			}

			return theURL;
		}

		private string GetPromotionDataURL ()
		{
			string theURL = string.Empty;

			// Reuses the group that GetMainDataURL stored, which Start always calls first, so both
			// downloads use the same letter. Unlike the main URL, an unmatched number leaves this
			// empty.
			int theNumber = PlayerPrefs.GetInt (TEST_NUMBER_KEY);
			
			switch (theNumber)
			{
			case 0:
				theURL = Settings.BASE_URL + Settings.PROMOTIONS_A_DATA_PATH;
				break;
			case 1:
				theURL = Settings.BASE_URL + Settings.PROMOTIONS_B_DATA_PATH;
				break;
			case 2:
				theURL = Settings.BASE_URL + Settings.PROMOTIONS_C_DATA_PATH;
				break;
			case 3:
				theURL = Settings.BASE_URL + Settings.PROMOTIONS_D_DATA_PATH;
				break;
			}
		
			return theURL;
		}

		#region Download
		public IEnumerator DownloadJSONFile (string theURL)
		{
			jsonWWW = new WWW (theURL);
			// Yielding the WWW resumes the coroutine once the request finishes, whether it
			// succeeded or failed.
			yield return jsonWWW;

			if (string.IsNullOrEmpty (jsonWWW.error))
			{
				// Kept before parsing so that a later Start in this run can reuse the text.
				savedMainDataString = jsonWWW.text;
				dataParser.CreateCrossPromoDataFromJSON (jsonWWW.text);
			}
			else
			{
				Debug.Log(jsonWWW.error);
				crossPromoData.dataDownloadHasFailed = true;
			}
		}

		public IEnumerator DownloadPromotionJSONFile (string theURL)
		{
			promotionWWW = new WWW (theURL);
			yield return promotionWWW;

			if (string.IsNullOrEmpty (promotionWWW.error))
			{
				Debug.Log (promotionWWW.text);
				savedPromotionDataString = promotionWWW.text;
				dataParser.CreatePromotionDataFromJSON (promotionWWW.text);
			}
			else
			{
				// Unlike the main download, a failure here sets no flag on crossPromoData.
				Debug.Log (promotionWWW.error);
			}
		}
		#endregion

		private void LoadCachedData ()
		{
			
		}
	}
}
