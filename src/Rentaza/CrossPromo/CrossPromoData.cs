/*
 * Shared cross-promotion state: session thresholds and feature flags kept in PlayerPrefs, status
 * flags such as cacheHasLoaded and dataDownloadHasFailed set by other components, and the parsed
 * app sections and promotions. Awake seeds defaults for missing keys and then reads every stored
 * value into its field. Each setter updates a field and its key together. Update waits until both
 * the main and the promotion download flags are set and then shuffles the hero apps once. Other
 * code reaches the object through a lazily found static instance that is cleared on destroy.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Rentaza.CrossPromo
{
	[System.Serializable]
	public class StoreSettingsData {
		public StoreSelection.Store store;
		public TextAsset settingsData;
	}

	public class CrossPromoData : MonoBehaviour
	{
		private const string EMAIL_SESSION_KEY = "EmailSession";
		private const string RATING_SESSION_KEY = "RatingSession";
		private const string UPSELL_SESSION_KEY = "UpsellSession";
		private const string LAST_INSTANT_ID_KEY = "LastInstantID";
		private const string INSTANT_MIN_SESSION_KEY = "InstantMinSession";
		private const string MORE_APPS_TOYS_ORDER_AUTO_KEY = "MoreAppsToysOrderAuto";
		private const string PROMO_SIDE_BAR_KEY = "PromoSideBarEnabled";
		private const string SHOW_MORE_APPS_KEY = "ShowMoreAppsEnabled";

		private const int DEFAULT_EMAIL_SESSION = 10;
		private const int DEFAULT_RATING_SESSION = 4;
		private const int DEFAULT_UPSELL_SESSION = 8;
		private const int DEFAULT_INSTANT_MIN_SESSION = 1000000000;
		private const bool DEFAULT_MORE_APPS_TOYS_ORDER_AUTO = true;
		private const bool DEFAULT_PROMO_SIDE_BAR = false;
		private const bool DEFAULT_SHOW_MORE_APPS = false;

		private static CrossPromoData _instance;

		public int testID;
		public int emailSession;
		public int ratingSession;
		public int upsellSession;
		public int instantMinSession;
		public bool moreAppsToysOrderAuto;
		public bool promoSideBar;
		public bool showMoreApps;
		public int lastInstantID;
		/// <summary>
		/// Set by Update once both downloads are in; it also keeps the hero shuffle from running
		/// again.
		/// </summary>
		public bool dataHasDownloaded;
		public bool mainDataHasDownloaded;
		public bool promotionDataHasDownloaded;
		public bool cacheHasLoaded;
		public bool dataDownloadHasFailed;
		public int totalNumberOfGamePlays;
		public bool hasUsedToy;
		public bool hasEverShownRateUs;
		public int numberOfGamePlaysBeforeShowingRateUs;
		public AppData moreAppsButtonData = new AppData ();

		public PromotionData rateUsPromotion;
		public PromotionData upsellPromotion;
		public PromotionData instantPromotion;
		public PromotionData emailPromotion;

		public SectionData heroSection = new SectionData ();
		public List<SectionData> appSections = new List<SectionData>();

		#region Properties
		public static CrossPromoData instance
		{
			get
			{
				// FindObjectOfType runs only while the cached reference is null, as on first
				// access or after OnDestroy; it still returns null if no such object exists.
				if (_instance == null)
				{
					_instance = FindObjectOfType<CrossPromoData> ();
				}
				return _instance;
			}
		}
		#endregion

		#region Unity Functions
		void Awake ()
		{
			// Only the email key is checked, but all four session values are seeded together; if
			// the email key exists, any of the other three that is missing reads as 0.
			if (!PlayerPrefs.HasKey (EMAIL_SESSION_KEY))
			{
				PlayerPrefs.SetInt (EMAIL_SESSION_KEY, DEFAULT_EMAIL_SESSION);
				PlayerPrefs.SetInt (RATING_SESSION_KEY, DEFAULT_RATING_SESSION);
				PlayerPrefs.SetInt (UPSELL_SESSION_KEY, DEFAULT_UPSELL_SESSION);
				PlayerPrefs.SetInt (INSTANT_MIN_SESSION_KEY, DEFAULT_INSTANT_MIN_SESSION);
			}

			if (!PlayerPrefs.HasKey (MORE_APPS_TOYS_ORDER_AUTO_KEY))
			{
				// Booleans are stored as their ToString text, "True" or "False", and read back
				// with bool.Parse, which throws on any other stored text.
				PlayerPrefs.SetString (MORE_APPS_TOYS_ORDER_AUTO_KEY, DEFAULT_MORE_APPS_TOYS_ORDER_AUTO.ToString ());
			}

			if (!PlayerPrefs.HasKey (PROMO_SIDE_BAR_KEY))
			{
				PlayerPrefs.SetString (PROMO_SIDE_BAR_KEY, DEFAULT_PROMO_SIDE_BAR.ToString ());
			}

			if (!PlayerPrefs.HasKey (SHOW_MORE_APPS_KEY))
			{
				PlayerPrefs.SetString (SHOW_MORE_APPS_KEY, DEFAULT_SHOW_MORE_APPS.ToString ());
			}

			emailSession = PlayerPrefs.GetInt (EMAIL_SESSION_KEY);
			ratingSession = PlayerPrefs.GetInt (RATING_SESSION_KEY);
			upsellSession = PlayerPrefs.GetInt (UPSELL_SESSION_KEY);
			// This key has no default, so it reads as 0 until SetLastInstantIDUsed writes it.
			lastInstantID = PlayerPrefs.GetInt (LAST_INSTANT_ID_KEY);
			instantMinSession = PlayerPrefs.GetInt (INSTANT_MIN_SESSION_KEY);
			moreAppsToysOrderAuto = bool.Parse (PlayerPrefs.GetString (MORE_APPS_TOYS_ORDER_AUTO_KEY));
			promoSideBar = bool.Parse (PlayerPrefs.GetString (PROMO_SIDE_BAR_KEY));
			showMoreApps = bool.Parse (PlayerPrefs.GetString (SHOW_MORE_APPS_KEY));
		}

		void Update ()
		{
			// Runs once both downloads finish, so the hero order is shuffled once.
			if (!dataHasDownloaded && promotionDataHasDownloaded && mainDataHasDownloaded)
			{
				RandomizeHeroOrder ();
				dataHasDownloaded = true;
			}
		}
		#endregion

		void RandomizeHeroOrder ()
		{
			var heroApps = heroSection.apps;

			// A Fisher–Yates shuffle run from the end of the list; with 0 or 1 hero apps the loop
			// body never runs.
			for (int i = heroApps.Count - 1; i > 0; i--)
			{
				// Random.Range with ints excludes the upper bound, so i + 1 lets index i stay in
				// place; with 3 apps i=2 picks 0, 1 or 2.
				int rnd = Random.Range (0, i + 1);
				AppData temp = heroApps[rnd];
				heroApps[rnd] = heroApps[i];
				heroApps[i] = temp;
			}
		}

		#region Setters
		public void SetEmailSession (int theSession)
		{
			emailSession = theSession;
			// Each setter keeps its field and stored value in step, so the next Awake reads back
			// the same value.
			PlayerPrefs.SetInt (EMAIL_SESSION_KEY, emailSession);
		}

		public void SetRatingSession (int theSession)
		{
			ratingSession = theSession;
			PlayerPrefs.SetInt (RATING_SESSION_KEY, ratingSession);
		}

		public void SetUpsellSession (int theSession)
		{
			upsellSession = theSession;
			PlayerPrefs.SetInt (UPSELL_SESSION_KEY, upsellSession);
		}

		public void SetLastInstantIDUsed (int theID)
		{
			lastInstantID = theID;
			PlayerPrefs.SetInt (LAST_INSTANT_ID_KEY, theID);
		}

		public void SetInstantMinSession (int theSession)
		{
			instantMinSession = theSession;
			PlayerPrefs.SetInt (INSTANT_MIN_SESSION_KEY, instantMinSession);
		}

		public void SetMoreAppsToysOrderAuto (bool theValue)
		{
			moreAppsToysOrderAuto = theValue;
			PlayerPrefs.SetString (MORE_APPS_TOYS_ORDER_AUTO_KEY, moreAppsToysOrderAuto.ToString ());
		}

		public void SetPromoSideBar (bool theValue)
		{
			print("SetPromoSideBar "+theValue);
			promoSideBar = theValue;
			PlayerPrefs.SetString (PROMO_SIDE_BAR_KEY, promoSideBar.ToString ());
		}

		public void SetShowMoreApps (bool theValue)
		{
			showMoreApps = theValue;
			PlayerPrefs.SetString (SHOW_MORE_APPS_KEY, showMoreApps.ToString ());
		}
		#endregion

		#region Behaviours
		public void HoldDownloads ()
		{
			// GetComponent looks only on this GameObject, so both downloaders must sit here;
			// disabling them does not stop coroutines already started, such as the downloads begun
			// in DataDownloader.Start.
			this.GetComponent<DataDownloader> ().enabled = false;
			this.GetComponent<TextureDownloader> ().enabled = false;
		}

		public void ResumeDownloads ()
		{
			this.GetComponent<DataDownloader> ().enabled = true;
			this.GetComponent<TextureDownloader> ().enabled = true;
		}
		#endregion

		private void OnDestroy ()
		{
			// Clearing the reference lets the next instance lookup find a replacement object.
			_instance = null;
		}
	}
}
