namespace Rentaza.CrossPromo
{
    //======================================================================
    // Imports
    //======================================================================

    using UnityEngine;
    using System;

    //======================================================================
    // Classes
    //======================================================================

    /// <summary>
    /// Controls when pop ups are shown
    /// </summary>
    public class PopUpManager : MonoBehaviour
    {
        public const string HAS_SUBMITTED_EMAIL_KEY = "HasSubmittedEmail";
        public const string HAS_SUBMITTED_RATING_KEY = "HasSubmittedRating";

        //----------------------------------------------------------------------
        // Instance Variables
        //----------------------------------------------------------------------

        private static PopUpManager _instance;

        //----------------------------------------------------------------------
        // Public Variables
        //----------------------------------------------------------------------

        // a reference to the view so it can grab data
        public PopUpView popUpView;

        //----------------------------------------------------------------------
        // Private Variables
        //----------------------------------------------------------------------

        // flag to check if the initial view is showing
        private bool hasPushedInitialView = false;

        // flag to make sure only one view shows
        private static bool hasUsedAnyPopUp = false;
        
        //----------------------------------------------------------------------
        // Properties
        //----------------------------------------------------------------------

        public static PopUpManager instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType<PopUpManager>();
                }
                return _instance;
            }
        }
        
        #region Lifecycle

        //----------------------------------------------------------------------
        // MonoBehaviour Functions
        //----------------------------------------------------------------------

        private void Start()
        {

        }

        /// <summary>
        /// Shows a pop up view and make sure no other popups show in the current session.
        /// </summary>
        private void Update()
        {
            // The scheduled pop-up is judged once per run, on the first frame after the cache
            // loads.
            if (hasPushedInitialView == false)
            {
                if (CrossPromoData.instance.cacheHasLoaded)
                {
                    // At most one of rating, upsell or email can match, and only when its session
                    // number equals the current open count exactly.
                    if (CrossPromoData.instance.ratingSession == SessionCounter.numberOfTimesAppHasBeenOpened)
                    {
                        ShowRateUsView(false);
                    }
                    else if (CrossPromoData.instance.upsellSession == SessionCounter.numberOfTimesAppHasBeenOpened)
                    {
                        if (BRILELORManager.instance != null)
                        {
                            // The upsell is skipped when the game is already unlocked or no
                            // BRILELORManager exists.
                            if (BRILELORManager.instance.unlocked == false)
                            {
                                ShowUpsellView();
                            }
                        }
                    }
                    else if (CrossPromoData.instance.emailSession == SessionCounter.numberOfTimesAppHasBeenOpened)
                    {
                        ShowEmailView();
                    }

                    // Set even when nothing matched, so this check never runs again in this run.
                    hasPushedInitialView = true;
                }
            }

            // display the instant view if need be
            if (hasUsedAnyPopUp == false)
            {
                if (CrossPromoData.instance.dataHasDownloaded)
                {
                    if (CrossPromoData.instance.instantPromotion.downloadedInfo.shouldUse)
                    {
                        if (CrossPromoData.instance.instantPromotion.downloadedInfo.imageTexture != null)
                        {
                            // Only promotions with a higher id than the last one shown qualify, so
                            // each instant promotion appears at most once across sessions.
                            if (CrossPromoData.instance.instantPromotion.downloadedInfo.id > CrossPromoData.instance.lastInstantID)
                            {
                                if (SessionCounter.numberOfTimesAppHasBeenOpened >= CrossPromoData.instance.instantMinSession)
                                {
                                    // The id is recorded before showing; if an earlier pop-up
                                    // already set hasUsedAnyPopUp, the show is refused but the id
                                    // is still spent.
                                    CrossPromoData.instance.SetLastInstantIDUsed(CrossPromoData.instance.instantPromotion.downloadedInfo.id);
                                    ShowInstantView();
                                }
                            }
                        }
                    }
                }
            }

            // for testing
            if (Settings.USE_KEYBOARD_TESTING)
            {
                if (Input.GetKeyDown(KeyCode.R))
                {
                    ShowRateUsView(false);
                }
                else if (Input.GetKeyDown(KeyCode.U))
                {
                    ShowUpsellView();
                }
                else if (Input.GetKeyDown(KeyCode.I))
                {
                    ShowInstantView();
                }
                else if (Input.GetKeyDown(KeyCode.E))
                {
                    ShowEmailView();
                }
                else if (Input.GetKeyDown(KeyCode.P))
                {
                    popUpView.Pull();
                }
            }
        }

        #endregion

        //----------------------------------------------------------------------
        // Public Functions
        //----------------------------------------------------------------------

        /// <summary>
        /// Checks to see if the view has already been submitted and shows the rate us popup.
        /// </summary>
        /// <param name="forced">If the pop up should bypass the already submitted check</param>
        public void ShowRateUsView(bool forced = false)
        {
            // A missing PlayerPrefs key reads as 0, so a first-time player counts as not having
            // rated.
            if (PlayerPrefs.GetInt(HAS_SUBMITTED_RATING_KEY) == 0 || forced)
            {
                PopulateAndShowPopUpView(CrossPromoData.instance.rateUsPromotion, PromotionData.Type.Rating, forced);
            }
        }

        /// <summary>
        /// Shows the upsell view
        /// </summary>
        public void ShowUpsellView()
        {
            PopulateAndShowPopUpView(CrossPromoData.instance.upsellPromotion, PromotionData.Type.Upsell);
        }

        /// <summary>
        /// Shows the instant view
        /// </summary>
        public void ShowInstantView()
        {
            PopulateAndShowPopUpView(CrossPromoData.instance.instantPromotion, PromotionData.Type.Instant);
        }

        /// <summary>
        /// Checks to see if the view has already been submitted and shows the email view popup.
        /// </summary>
        public void ShowEmailView()
        {
            if (PlayerPrefs.GetInt(HAS_SUBMITTED_EMAIL_KEY) == 0)
            {
                PopulateAndShowPopUpView(CrossPromoData.instance.emailPromotion, PromotionData.Type.Email);
            }
        }
        
        //----------------------------------------------------------------------
        // Private Functions
        //----------------------------------------------------------------------

        /// <summary>
        /// Sets up different values based on data and other checks so it calls in the right view at the
        /// right time.
        /// </summary>
        /// <param name="theData"></param>
        private void PopulateAndShowPopUpView(PromotionData theData, PromotionData.Type theType, bool forced = false)
        {
            // Only one pop-up per run unless forced; only the rating pop-up can pass forced as
            // true.
            if (hasUsedAnyPopUp && !forced)
            {
                return;
            }

            // if is in the closed state, so in the wrong positio
            if (popUpView.state == PopUpView.State.Pulled)
            {
                hasUsedAnyPopUp = true;

                popUpView.EnableVisibleObjects();

                PromotionData.Info theInfo = theData.defaultInfo;

                // Cached info takes priority over downloaded info, and each is used only when it
                // has an image; otherwise defaultInfo is used.
                if (theData.cachedInfo.shouldUse && (theData.cachedInfo.imageTexture != null))
                {
                    theInfo = theData.cachedInfo;
                }
                else if (theData.downloadedInfo.shouldUse && (theData.downloadedInfo.imageTexture != null))
                {
                    theInfo = theData.downloadedInfo;
                }

                // The rating pop-up's first button always opens the game's own store page,
                // whatever URL the promotion data gives.
                if (theType == PromotionData.Type.Rating)
                {
                    popUpView.button1URL = RentazaConstants.rentazaApp.storeURL;
                }
                else
                {
                    popUpView.button1URL = theInfo.button1URL;
                }
                popUpView.button2URL = theInfo.button2URL;
                // Button texts are localization keys, not display text.
                popUpView.SetButton1Text(Localization.Get(theInfo.button1Text));
                popUpView.SetButton2Text(Localization.Get(theInfo.button2Text));
                // The display mode also sets each button's action, so it must be applied before
                // the player can press anything.
                popUpView.SetDisplayMode(theInfo.displayMode);
                popUpView.SetImage(theInfo.imageTexture);
                popUpView.promotionType = theType;
                popUpView.id = theInfo.id;
                popUpView.imageName = theInfo.imageURL;

                // Push has its own Pulled check, but that state was already confirmed above.
                popUpView.Push();
            }
        }

        /// <summary>
        /// Hack so pop ups can still be shown when the settings panel is reshown in the same session.
        /// </summary>
        public void ResetHasUsedPopupForSettingsPanel()
        {
            // Clears the static one-per-run flag so a later pop-up can be shown again.
            hasUsedAnyPopUp = false;
        }
    }
}
