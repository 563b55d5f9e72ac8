namespace Rentaza.CrossPromo
{
    //======================================================================
    // Imports
    //======================================================================

    using UnityEngine;
    using System.Collections;

    //======================================================================
    // Classes
    //======================================================================

    /// <summary>
    /// A pop up view used to show messages with up to two actions.
    /// </summary>
    public class PopUpView : MonoBehaviour
    {
        //----------------------------------------------------------------------
        // Enums
        //----------------------------------------------------------------------

        /// <summary>
        /// Used to chang the visible btutons for the view
        /// </summary>
        public enum DisplayMode
        {
            /// <summary>
            /// OneURL shows only button 2 and gives it the URL action.
            /// </summary>
            URLAndCancel,
            OneURL,
            TwoURLs,
            MailingList,
            PayAndURL
        }

        /// <summary>
        /// Used to set the correct actions for the bottons in the view.
        /// </summary>
        public enum ActionMode
        {
            OpenURL,
            Pull,
            ApplePay
        }

        /// <summary>
        /// Used to keep track of the current position of the view.
        /// </summary>
        public enum State
        {
            Pushed,
            IsPushing,
            Pulled,
            IsPulling,
        }

        //----------------------------------------------------------------------
        // Instance Variables
        //----------------------------------------------------------------------

        private static PopUpView _instance;

        //----------------------------------------------------------------------
        // Public Variables
        //----------------------------------------------------------------------

        // game objects for showing and hiding
        public GameObject button1Object;
        public GameObject button2Object;
        public GameObject emailInputObject;
        public GameObject emailSubmitObject;

        // reference for the email label
        public UILabel emailLabel;

        public UILabel label1;
        public UILabel label2;
        public UITexture imageDisplay;

        // add objects here to disable them onPull to help improve performance
        public GameObject[] objectsToDisableOnPull;
        // the tween that fades the background shadow animation. The rest of the ui is handled in code
        public TweenAlpha backgroundShadowTween;

        // the different modes for the action buttons
        public DisplayMode displayMode;
        public ActionMode button1ActionMode;
        public ActionMode button2ActionMode;

        // urls for the two buttons
        public string button1URL;
        public string button2URL;

        // the current position state of the view
        public State state;

        public PromotionData.Type promotionType;

        public int id;
        public string imageName;


        public Texture2D emailSuccessTexture;
        public Texture2D emailFailureTexture;

        public System.Action OnOpenUrl;
        public System.Action<bool> OnPull;

        #region Private memebers

        //----------------------------------------------------------------------
        // Private Variables
        //----------------------------------------------------------------------

        // vector variables shue the position of the view when animating
        private Vector3 pushedPosition = new Vector3(0f, 0f, 0);
        private Vector3 pulledPosition = new Vector3(0f, -2000f, 0);
        private string callbackURL;

        private Analytics.PopUpExitType currentAnalyticsExitType;

        // control if the x button should fire analytics. Should be false when email submitted view is shown
        private bool shouldLogXButtonAnalytics = true;

        // condition for showing the settings panel back on pull if the pop up brought in the tray
        private bool settingsTrayToShowBackOnPull;

        #endregion

        //----------------------------------------------------------------------
        // Properties
        //----------------------------------------------------------------------

        public static PopUpView instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType<PopUpView>();
                }
                return _instance;
            }
        }

        //----------------------------------------------------------------------
        // MonoBehaviour Functions
        //----------------------------------------------------------------------

        /// <summary>
        /// Pulls the view away from the screen and disables visulas
        /// </summary>
        private void Start()
        {
            PullImmediate();
            DisableVisibleObjects();
        }

        //----------------------------------------------------------------------
        // Public Functions
        //----------------------------------------------------------------------

        /// <summary>
        /// Attached to the first action button. Runs the action set for it.
        /// </summary>
        public void Button1Pressed()
        {
            switch (button1ActionMode)
            {
                case ActionMode.OpenURL:

                    // Pressing the store button counts as rated even if the parent check then
                    // fails.
                    if (promotionType == PromotionData.Type.Rating)
                    {
                        PlayerPrefs.SetInt(PopUpManager.HAS_SUBMITTED_RATING_KEY, 1);
                    }

                    Analytics.LogPopUpExit(promotionType, imageName, Analytics.PopUpExitType.Action1);
                    // Stored so the analytics event logged after the parent check reports which
                    // button started it.
                    currentAnalyticsExitType = Analytics.PopUpExitType.Action1;
                    OpenUrl(button1URL);

                    break;
                case ActionMode.Pull:
                    Analytics.LogPopUpExit(promotionType, imageName, Analytics.PopUpExitType.Cancel);
                    Pull();
                    break;
                case ActionMode.ApplePay:

                    Debug.Log("Apple Pay");
                    
                    // Buying through Apple Pay closes the pop-up without a parent check; the
                    // website fallback goes through the parent check in OpenUrl.
                    if (RentazaPay.applePayEnabled == RentazaPay.Status.EnabledWithCreditCard)
                    {
                        GASingleton.LogMenuEvent(GAConstants.ACT_BUY_APPLE_PAY, "InUIUX", 0);
                        Analytics.LogPopUpExit(promotionType, imageName, Analytics.PopUpExitType.Action1);
                        RentazaPay.Purchase();
                        Pull();
                    }
                    else
                    {
                        GASingleton.LogMenuEvent(GAConstants.ACT_BUY_WEBSITE, "InUIUX", 0);
                        Analytics.LogPopUpExit(promotionType, imageName, Analytics.PopUpExitType.Action1);
                        currentAnalyticsExitType = Analytics.PopUpExitType.Action1;
                        OpenUrl(button1URL);
                    }

                    break;
            }
        }

        /// <summary>
        /// Attached to the second action button. Runs the action set for it.
        /// </summary>
        public void Button2Pressed()
        {
            switch (button2ActionMode)
            {
                case ActionMode.OpenURL:

                    if (promotionType == PromotionData.Type.Rating)
                    {
                        PlayerPrefs.SetInt(PopUpManager.HAS_SUBMITTED_RATING_KEY, 1);
                    }

                    Analytics.LogPopUpExit(promotionType, imageName, Analytics.PopUpExitType.Action2);
                    currentAnalyticsExitType = Analytics.PopUpExitType.Action2;
                    OpenUrl(button2URL);
                    break;
                case ActionMode.Pull:
                    Analytics.LogPopUpExit(promotionType, imageName, Analytics.PopUpExitType.Cancel);
                    Pull ();
                    break;
            }
        }

        /// <summary>
        /// Opens an external url.
        /// </summary>
        /// <param name="theURL">The url to open.</param>
        private void OpenUrl(string theURL)
        {
            if (OnOpenUrl != null)
            {
                OnOpenUrl();
            }

            // The URL is kept in a field because the parent-gate callback takes only a success
            // flag.
            callbackURL = theURL;
            ParentGateController.instance.ShowParentGate(OpenURLCallback);
        }

        /// <summary>
        /// Will continue to open URl if successful or do nothing
        /// </summary>
        /// <param name="wasSuccessful"></param>
        private void OpenURLCallback(bool wasSuccessful)
        {
            // On failure the pop-up stays open and nothing is opened.
            if (wasSuccessful)
            {
                Pull();

                Analytics.LogPopUpExitAfterParentGate(promotionType, imageName, currentAnalyticsExitType);
                // The short delay lets the pull start before the app hands control to the external
                // URL.
                StartCoroutine(OpenURLDelayed(callbackURL));
            }
        }

        private IEnumerator OpenURLDelayed(string theURL)
        {
            yield return new WaitForSeconds(0.1f);
            Application.OpenURL(theURL);
        }

        public void MailingListSubmit()
        {
        }

        /// <summary>
        /// Called by the popup manager to change display modes and corresponding counterparts 
        /// </summary>
        /// <param name="theMode"></param>
        public void SetDisplayMode(DisplayMode theMode)
        {
            displayMode = theMode;
            switch(displayMode)
            {
                case DisplayMode.URLAndCancel:
                    button1Object.SetActive(true);
                    button2Object.SetActive(true);
                    emailInputObject.SetActive(false);
                    emailSubmitObject.SetActive(false);
                    button1ActionMode = ActionMode.OpenURL;
                    button2ActionMode = ActionMode.Pull;
                    break;

                    case DisplayMode.OneURL:

                    button1Object.SetActive(false);
                    button2Object.SetActive(true);
                    emailInputObject.SetActive(false);
                    emailSubmitObject.SetActive(false);
                    // Button 1 keeps its previous action mode, but its object is hidden.
                    button2ActionMode = ActionMode.OpenURL;
                    break;

                case DisplayMode.TwoURLs:

                    button1Object.SetActive(true);
                    button2Object.SetActive(true);
                    emailInputObject.SetActive(false);
                    emailSubmitObject.SetActive(false);
                    button1ActionMode = ActionMode.OpenURL;
                    button2ActionMode = ActionMode.OpenURL;
                    break;

                    case DisplayMode.MailingList:

                    button1Object.SetActive(false);
                    button2Object.SetActive(false);
                    // The two buttons are hidden and their action modes left unchanged; input goes
                    // through the email submit button.
                    emailInputObject.SetActive(true);
                    emailSubmitObject.SetActive(true);
                    break;

                case DisplayMode.PayAndURL:

                    button1Object.SetActive(true);
                    button2Object.SetActive(true);
                    emailInputObject.SetActive(false);
                    emailSubmitObject.SetActive(false);
                    button1ActionMode = ActionMode.ApplePay;
                    button2ActionMode = ActionMode.OpenURL;
                    break;
            }
        }

        /// <summary>
        /// Sets text for the first action button
        /// </summary>
        /// <param name="theText"></param>
        public void SetButton1Text(string theText)
        {
            label1.text = theText;
        }

        /// <summary>
        /// Sets text for the second action button
        /// </summary>
        /// <param name="theText"></param>
        public void SetButton2Text(string theText)
        {
            label2.text = theText;
        }

        /// <summary>
        /// Sets the image for the big image in the view.
        /// </summary>
        /// <param name="theImage"></param>
        public void SetImage(Texture2D theImage)
        {
            imageDisplay.mainTexture = theImage;
            // Simple sprite type draws the whole texture stretched to the widget, with no slicing
            // or tiling.
            imageDisplay.type = UIBasicSprite.Type.Simple;
        }

        /// <summary>
        /// Triggers the pushing of the view.
        /// </summary>
        public void Push()
        {
            if (state == State.Pulled)
            {
                // The settings tray is hidden only if it was showing, and noted so Pull can show
                // it again.
                if (ControllerSettingsPanel.instance != null && ControllerSettingsPanel.instance.isHidden == false)
                {
                    settingsTrayToShowBackOnPull = true;
                    ControllerSettingsPanel.instance.Hide(true);
                }

                state = State.IsPushing;

                // Reset for each new pop-up, since a previous email submission turns it off.
                shouldLogXButtonAnalytics = true;
                Analytics.LogPopUpShown(promotionType);

                StartCoroutine(PushTween());
            }
        }

        /// <summary>
        /// Tweens the position of the view.
        /// </summary>
        /// <returns></returns>
        private IEnumerator PushTween()
        {
            // The shadow tween runs reversed to fade in and forward to fade out.
            backgroundShadowTween.PlayReverse();
            iTween.MoveTo(gameObject, iTween.Hash("position", pushedPosition, "time", 0.5f, "islocal", true, "easetype", iTween.EaseType.easeOutQuad));

            // Waits 0.1s longer than the tween so Pushed is set only once the movement has ended.
            yield return new WaitForSeconds(0.6f);

            state = State.Pushed;
        }

        /// <summary>
        /// Triggers the pulling of the view because of the X button
        /// </summary>
        public void PullFromXButton()
        {
            // Taps while the pop-up is animating are ignored.
            if (state == State.Pushed)
            {
                if (shouldLogXButtonAnalytics)
                {
                    Analytics.LogPopUpExit(promotionType, imageName, Analytics.PopUpExitType.XOut);
                }
                Pull(true);
            }
        }

        /// <summary>
        /// Triggers the pulling of the view.
        /// </summary>
        public void Pull(bool fromXButton = false)
        {
            if (state == State.Pushed)
            {
                if (OnPull != null)
                {
                    OnPull(fromXButton);
                }

                if (settingsTrayToShowBackOnPull)
                {
                    if (ControllerSettingsPanel.instance != null)
                    {
                        ControllerSettingsPanel.instance.Show(true);
                        // The flag is cleared only when a panel exists to show; otherwise it
                        // carries over to the next pull.
                        settingsTrayToShowBackOnPull = false;
                    }
                }

                state = State.IsPulling;
                StartCoroutine(PullTween());
            }
        }

        /// <summary>
        /// Tweens the position of the view.
        /// </summary>
        /// <returns></returns>
        private IEnumerator PullTween()
        {
            backgroundShadowTween.PlayForward();
            iTween.MoveTo(gameObject, iTween.Hash("position", pulledPosition, "time", 0.5f, "islocal", true, "easetype", iTween.EaseType.easeInQuad));

            yield return new WaitForSeconds(0.6f);

            // The visible objects are disabled only after the pop-up is off screen, so they do not
            // vanish mid-slide.
            DisableVisibleObjects();
            state = State.Pulled;
        }

        /// <summary>
        /// Pulls the view without tweening.
        /// </summary>
        public void PullImmediate()
        {
            // so tween plays backwards so it shows by default
            backgroundShadowTween.PlayForward();
            state = State.Pulled;
            transform.localPosition = pulledPosition;
        }

        /// <summary>
        /// Attached to the email submit button. Submits the email for registration.
        /// </summary>
        public void SubmitEmail()
        {
            if (IsEmailFormat(emailLabel.text))
            {
                Analytics.LogPopUpExit(promotionType, imageName, Analytics.PopUpExitType.EmailSubmitted);

                RentazaEmailRegistration.instance.RegisterEmail(emailLabel.text, OnSubmissionComplete);
                // The field is cleared right away, so a second tap before the response fails the
                // format check.
                emailLabel.text = string.Empty;
            }
        }

        /// <summary>
        /// Simple check for the correct email format.
        /// </summary>
        /// <param name="email"></param>
        /// <returns></returns>
        private bool IsEmailFormat(string email)
        {
            // The placeholder text in the field is treated as not entered.
            if (email == "name@website.com")
            {
                return false;
            }

            return email.Contains("@") && email.Contains(".") && email.IndexOf(".") < (email.Length - 1);
        }

        /// <summary>
        /// Triggers when the email registration returns a response. Updates the ui elements
        /// based on teh results.
        /// </summary>
        /// <param name="wasSuccessful"></param>
        /// <param name="message"></param>
        private void OnSubmissionComplete(bool wasSuccessful, string message)
        {
            emailLabel.text = string.Empty;

            // All inputs are hidden so only the result image and X button remain.
            button1Object.SetActive(false);
            button2Object.SetActive(false);
            emailInputObject.SetActive(false);
            emailSubmitObject.SetActive(false);
            if (wasSuccessful)
            {
                Debug.Log("Success");
                imageDisplay.mainTexture = emailSuccessTexture;
                // The email flag is set only on success, so after a failure ShowEmailView can
                // offer the pop-up again in a later run.
                PlayerPrefs.SetInt(PopUpManager.HAS_SUBMITTED_EMAIL_KEY, 1);
            }
            else
            {
                Debug.Log("Fail");
                imageDisplay.mainTexture = emailFailureTexture;
            }

            // The X after a submission is not logged, because the submission was already logged as
            // the exit.
            shouldLogXButtonAnalytics = false;
        }

        /// <summary>
        /// Enables all the assigned game objects.
        /// </summary>
        public void EnableVisibleObjects()
        {
            foreach (GameObject objectToDisable in objectsToDisableOnPull)
            {
                objectToDisable.SetActive(true);
            }
        }

        /// <summary>
        /// Disables all the assigned game objects.
        /// </summary>
        public void DisableVisibleObjects()
        {
            foreach (GameObject objectToDisable in objectsToDisableOnPull)
            {
                objectToDisable.SetActive(false);
            }
        }
    }
}
