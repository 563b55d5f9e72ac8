/*
 * Gates a settings tray behind a random multiplication question. Opening the tray draws a problem,
 * the calculator buttons build an answer of up to two digits, and HandleCalculatorEnterPress
 * checks it. A right answer either opens the more-info web page, when RemoteToggleSettingsPanel
 * has set linkAsked, or swaps the question for the settings container and copies UserSettings into
 * the toggles, which then write changes back. Other buttons open web pages, the store page, an
 * email composer, credits and privacy panels, mostly after a reachability check. Hide and Show
 * slide the tray away and back with iTween, and the delegate fields let components such as
 * FadeOnSettingsOpen react to opening, closing, hiding and showing.
 */
using UnityEngine;
using System;
using Rentaza.CrossPromo;

public class ControllerSettingsPanel : MonoBehaviour {

	/// <summary>
	/// Backing field for the lazily found instance property at the end of the class.
	/// </summary>
	private static ControllerSettingsPanel _instance;
	public AudioClip errorSFX;
	public GameObject panelMathProblemContainer;
	public GameObject panelSettingsContainer;
	public GameObject clickablePanel;
	public GameObject actionButtons;
	public GameObject languageSelector;
	public GameObject labelParent;
	public GameObject labelSetting;
	public UILabel labelMathEquation;
	public UILabel labelMathEquationUserEnteredValue;
	
	/// <summary>
	/// Flipped by the open/close button and forced true by RemoteToggleSettingsPanel;
	/// FadeOnSettingsOpen reads it when the tray is shown again.
	/// </summary>
	public bool settingsPanelIsOpen = false;
	bool isInMoreInfoOnMathProblemSolvedMode = false;

	public UIToggle toggleSFX, toggleVoiceOver, toggleExtendedStorytellingVoiceOver, toggleMusic, toggleSpeechAndText;

	/// <summary>
	/// Operands of the current problem; InitMathProblem replaces both, and the product, each time a
	/// problem is drawn.
	/// </summary>
	int mathEquationNumber1 = 1;
	int mathEquationNumber2 = 2;
	int mathEquationActualResult;
	/// <summary>
	/// Parsed from the entry label on Enter; an empty entry counts as 0.
	/// </summary>
	int mathEquationUserEnteredValue;
	
	/// <summary>
	/// Stays false until the settings view first copies stored values into the toggles; the toggle
	/// handlers ignore every change until then.
	/// </summary>
	bool alreadyAppliedInitValuesForToggles = false;
	/// <summary>
	/// Set by RemoteToggleSettingsPanel so that the next correct answer opens the more-info page
	/// instead of the settings view; cleared once used.
	/// </summary>
	public bool linkAsked = false;
	[SerializeField]
	private string emailMessageApp = "Rentaza apps";

	public enum State {
		MathEquation,
		Settings
	}

	/// <summary>
	/// Derived from which container is visible rather than stored: an active settings container
	/// means Settings, and anything else, including a closed tray, reports MathEquation.
	/// </summary>
	public State currentState {get {
			if(panelSettingsContainer.activeSelf) return State.Settings;
			return State.MathEquation;
		}
	}

	public enum MathEquationAction {
		Correct,
		Incorrect,
		Cancel
	}

	/// <summary>
	/// Plain delegate fields, not events; subscribers add with +=, and each one is invoked in this
	/// class only after a null check.
	/// </summary>
	public delegate void OnTrayOpenHandler();
	public OnTrayOpenHandler OnTrayOpen;

	public delegate void OnTrayCloseHandler();
	public OnTrayCloseHandler OnTrayClose;

	public delegate void OnShowSettingsHandler();
	public OnShowSettingsHandler OnShowSettings;
	
	/// <summary>
	/// The home, rate and email handlers receive whether the internet was reachable, and are raised
	/// on both the online and the offline path.
	/// </summary>
	public delegate void OnHomeButtonHandler(bool connected);
	public OnHomeButtonHandler OnHomeButton;

	public delegate void OnRateButtonHandler(bool connected);
	public OnRateButtonHandler OnRateButton;

	public delegate void OnEmailButtonHandler(bool connected);
	public OnEmailButtonHandler OnEmailButton;

	/// <summary>
	/// Raised with Correct, Incorrect or Cancel and the problem text formatted like "3 X 5", while
	/// the on-screen label uses a lowercase x.
	/// </summary>
	public delegate void OnMathEquationActionHandler(MathEquationAction action, string problem);
	public OnMathEquationActionHandler OnMathEquationAction;

	private void RaiseOnMathEquationAction(MathEquationAction action, string problem) {
		if(OnMathEquationAction != null) {
			OnMathEquationAction(action, problem);
		}
	}
	public bool defaultAnalyticsLogs = true;
	/// <summary>
	/// Forwards menu events to the analytics singleton; every call in this class passes an empty
	/// label and value 0.
	/// </summary>
	private void LogEvent(string action, string label, long value) {
		GASingleton.LogMenuEvent(action, label, value);
	}
	
	/// <summary>
	/// Applies a layout variant for one store selection, then loads settings and draws the first
	/// problem.
	/// </summary>
	void Start(){

		// android samsung ui custom.
		if(StoreSelection.store == StoreSelection.Store.Samsung) {
			// The sizes, tween target and anchor offsets below are fixed layout values for that
			// store selection.
			clickablePanel.GetComponent<UIWidget>().SetDimensions(clickablePanel.GetComponent<UIWidget>().width, 440);
			clickablePanel.GetComponent<TweenPosition>().to = new Vector3(0,-500,0);
			labelParent.GetComponent<UIWidget>().GetComponent<UIRect>().bottomAnchor.absolute = -148;
			string bundleID = Application.bundleIdentifier;
			// Builds whose bundle identifier contains the text checked here get their own label
			// anchors and a raised promo sidebar.
			if(bundleID.Contains("safari")) {
				labelSetting.GetComponent<UIWidget>().GetComponent<UIRect>().bottomAnchor.absolute =196;
				labelSetting.GetComponent<UIWidget>().GetComponent<UIRect>().topAnchor.absolute =261;
				// The same y is written to the current position and to both ends of the sidebar's
				// position tween, so the tween never changes its height.
				PromoSideBar.instance.transform.localPosition = new Vector3 (PromoSideBar.instance.transform.localPosition.x, 503.2f, PromoSideBar.instance.transform.localPosition.z);
				PromoSideBar.instance.transform.GetComponent<TweenPosition>().from = new Vector3 (PromoSideBar.instance.transform.GetComponent<TweenPosition>().from.x,503.2f,PromoSideBar.instance.transform.GetComponent<TweenPosition>().from.z);
				
				PromoSideBar.instance.transform.GetComponent<TweenPosition>().to = new Vector3 (PromoSideBar.instance.transform.GetComponent<TweenPosition>().to.x,503.2f,PromoSideBar.instance.transform.GetComponent<TweenPosition>().to.z);
			} else {
				labelSetting.GetComponent<UIWidget>().GetComponent<UIRect>().bottomAnchor.absolute = 33;
				labelSetting.GetComponent<UIWidget>().GetComponent<UIRect>().topAnchor.absolute =102;
			}
			
			// Both anchors of the action buttons are retargeted to the language selector;
			// UpdateAnchors applies the new targets at once instead of waiting for the next anchor
			// update.
			actionButtons.GetComponent<UIWidget>().GetComponent<UIRect>().bottomAnchor.target = languageSelector.transform;
			actionButtons.GetComponent<UIWidget>().GetComponent<UIRect>().topAnchor.target = languageSelector.transform;
			actionButtons.GetComponent<UIWidget>().GetComponent<UIRect>().UpdateAnchors();
		}

		// Loaded first so UserSettings holds stored values before any toggle is filled from it.
		UserSettings.GetStoredSettings();
		InitMathProblem();
	}	


	/// <summary>
	/// Draws a new problem, clears the entry and shows the question container.
	/// </summary>
	void InitMathProblem(){
		panelMathProblemContainer.active = true;
		labelMathEquationUserEnteredValue.text = string.Empty;
		// Integer Random.Range excludes the upper bound, so the first operand is 2 to 5; a 2 or 3
		// forces the second to 4 or 5, so the product runs from 8 (2 x 4 or 4 x 2) to 25 and
		// always fits the two-digit entry. Example: 3 and 5 show "3 x 5" and expect 15.
		mathEquationNumber1 = UnityEngine.Random.Range(2,6);
		
		if(mathEquationNumber1 >=4 ){
			mathEquationNumber2 = UnityEngine.Random.Range(2,6);
		} else {
			mathEquationNumber2 = UnityEngine.Random.Range(4,6);
		}
		
		labelMathEquation.text = mathEquationNumber1.ToString() + " x " + mathEquationNumber2.ToString();
		
		mathEquationActualResult = mathEquationNumber1 * mathEquationNumber2;
	}
	
	/// <summary>
	/// Appends a digit only while the entry holds fewer than two characters; further presses are
	/// ignored until a new problem clears the label.
	/// </summary>
	void HandleUserEnterValue(string enteredNumberString){
		if(labelMathEquationUserEnteredValue.text.Length < 2){
			labelMathEquationUserEnteredValue.text += enteredNumberString;
		}
	}
	
	public void HandleButtonPressPlayVideo(){
		UserSettings.alreadyPlayedTitlescreenIntroAnim = true;
		LogEvent(GAConstants.ACT_WATCH_VIDEO,string.Empty,0);
		OpenLink();
		UserSettings.alreadyPlayedTitlescreenIntroAnim = true;
	}

	/// <summary>
	/// Opening always draws a fresh problem and hides the settings container, so the question must
	/// be answered again on each opening; closing while still on the question reports it as
	/// cancelled.
	/// </summary>
	public void HandlePanelOpenCloseButtonOnPress() {

		settingsPanelIsOpen = !settingsPanelIsOpen;

		if(settingsPanelIsOpen){
			// Showing the tray and frame
			isInMoreInfoOnMathProblemSolvedMode = false;
			InitMathProblem();
			panelSettingsContainer.active = false;
			LogEvent(GAConstants.ACT_OPEN_CALCULATOR,string.Empty,0);

			// The play and more-apps buttons are moved out of the way while the tray is open and
			// brought back on close.
			SwitchPlayButton.HideInstance();

			// Hide moreapps button.
			MoreAppsButtonView instanceMoreAppsButtonView = MoreAppsButtonView.instance;
			if(instanceMoreAppsButtonView) instanceMoreAppsButtonView.Pull(null);

			if(OnTrayOpen != null) OnTrayOpen();

		} else {
			// Hiding the tray and frame
			SwitchPlayButton.ShowInstance();
			// The promo sidebar is hidden on close; it is shown again only from the settings path
			// after a correct answer.
			PromoSideBar.HideInstance();
			
			// Show moreapps button.
			MoreAppsButtonView instanceMoreAppsButtonView = MoreAppsButtonView.instance;
			if(instanceMoreAppsButtonView) instanceMoreAppsButtonView.PushFromExternal();

			if(OnTrayClose != null) OnTrayClose();

			// Runs after the close events: if the settings container was never reached, the
			// attempt is reported as Cancel.
			if(currentState == State.MathEquation){ 
				RaiseOnMathEquationAction(MathEquationAction.Cancel, mathEquationNumber1.ToString()+ " X " + mathEquationNumber2.ToString());
			}
		}
	}
	
	// we open settings with this function
	public void RemoteToggleSettingsPanel(){
		
		Debug.Log ("RemoteToggleSettingsPanel()");
		// When closed, marks the tray open and sends OnClick to the settings container; both
		// branches set linkAsked and redraw the problem, so the next correct answer goes to the
		// web page.
		if(!settingsPanelIsOpen){
			settingsPanelIsOpen = true;
			panelSettingsContainer.SendMessage("OnClick");
			
			linkAsked = true;
			InitMathProblem();
		}
		else {
			linkAsked = true;
			InitMathProblem();
		}
	}
	
	//Number1
	public void HandleCalculator1Press(){
		// Each digit button feeds its character to HandleUserEnterValue, which applies the
		// two-character limit.
		HandleUserEnterValue("1");
	}
	
	//Number2
	public void HandleCalculator2Press(){
		HandleUserEnterValue("2");
	}
	
	//Number3
	public void HandleCalculator3Press(){
		HandleUserEnterValue("3");
	}
	
	//Number4
	public void HandleCalculator4Press(){
		HandleUserEnterValue("4");
	}
	
	//Number5
	public void HandleCalculator5Press(){
		HandleUserEnterValue("5");
	}
	
	//Number6
	public void HandleCalculator6Press(){
		HandleUserEnterValue("6");
	}
	
	//Number7
	public void HandleCalculator7Press(){
		HandleUserEnterValue("7");
	}
	
	//Number8
	public void HandleCalculator8Press(){
		HandleUserEnterValue("8");
	}
	
	//Number9
	public void HandleCalculator9Press(){
		HandleUserEnterValue("9");
	}
	
	//Number0
	public void HandleCalculator0Press(){
		HandleUserEnterValue("0");
	}
	
	//NUMBER CHECK
	public void HandleCalculatorEnterPress(){
		// Reset first so an empty entry compares as 0, which never matches a product of at least
		// 8.
		mathEquationUserEnteredValue = 0;
		
		if(!string.IsNullOrEmpty(labelMathEquationUserEnteredValue.text)) 
		{
			// With at most two appended digits the parse yields 0 to 99.
			mathEquationUserEnteredValue = int.Parse(labelMathEquationUserEnteredValue.text);
		}
		
		if(mathEquationUserEnteredValue == mathEquationActualResult){
			RaiseOnMathEquationAction(MathEquationAction.Correct, mathEquationNumber1.ToString() + " X " + mathEquationNumber2.ToString());
			
			// Link path: closes the tray by sending OnClick to the clickable panel, then opens the
			// web page instead of the settings view.
			if(linkAsked) {
				LogEvent(GAConstants.ACT_REACH_WEBSITE,string.Empty,0);
				linkAsked = false;
				clickablePanel.SendMessage("OnClick");
				// Call For enabling/displaying Coolest Page after Panel has been closed
				if(Time.timeScale < 0.1f) { // set in WebView show
					OpenLink();
				} else {
					Invoke("OpenLink", 0.6f * Time.timeScale);
				}
				// Clears linkAsked again and advances the alternating counter in ReinitLinkAsked.
				ReinitLinkAsked();
				
			} else {
				LogEvent(GAConstants.ACT_REACH_SETTINGS,string.Empty,0);
				
				// The promo sidebar appears unless the demo store is selected, and only when
				// cross-promo data exists and enables it.
				if(StoreSelection.store != StoreSelection.Store.IXDARIXDemo && CrossPromoData.instance != null && CrossPromoData.instance.promoSideBar) {
					PromoSideBar.ShowInstance();
				}
				
				// Swapping containers also flips currentState to Settings, so a later close raises
				// no Cancel.
				panelMathProblemContainer.active = false;
				panelSettingsContainer.active = true;
				
				// Each toggle is optional; those present are set from UserSettings before the flag
				// below lets their handlers write back.
				if(toggleSFX) toggleSFX.value = UserSettings.sfxEnabled;
				if(toggleVoiceOver) toggleVoiceOver.value = UserSettings.voiceOverEnabled;
				if(toggleExtendedStorytellingVoiceOver) toggleExtendedStorytellingVoiceOver.value = UserSettings.extendedStoryTellingVoiceOverEnabled;
				if(toggleMusic) toggleMusic.value = UserSettings.musicEnabled;
				if(toggleSpeechAndText) toggleSpeechAndText.value = UserSettings.speechAndTextEnabled;

				alreadyAppliedInitValuesForToggles = true;

				if(OnShowSettings != null) OnShowSettings();
			}
			
		} else {
			// A wrong answer is reported, plays the error sound when effects are on, and draws a
			// different problem, which also clears the entry.
			RaiseOnMathEquationAction(MathEquationAction.Incorrect, mathEquationNumber1.ToString() + " X " + mathEquationNumber2.ToString());
			
			if(UserSettings.sfxEnabled) {
				AudioManager.instance.PlaySound(errorSFX);
			}
			
			InitMathProblem();
			
		}
	}
	
	/// <summary>
	/// Also reached through Invoke by its name string, so renaming it breaks the delayed link path.
	/// </summary>
	public void OpenLink(){
		ControllerWebView.instance.Show(RentazaConstants.instance.moreInfoURL);
	}
	
	/// <summary>
	/// Reports reachability to OnHomeButton, then prefers the cross-promo more-apps view when its
	/// image texture is loaded, otherwise the more-info web page; offline it shows the localized
	/// connection-required popup.
	/// </summary>
	public void OpenMoreAppsSection(){
		if(OnHomeButton != null) {
			OnHomeButton(InternetReachabilityChecker.instance.isInternetReachable);
		}
		if(InternetReachabilityChecker.instance.isInternetReachable) {
			if(CrossPromoData.instance.moreAppsButtonData.imageTexture != null) { 
				Rentaza.CrossPromo.MoreAppsView.PushInstance();
			} else {
				ControllerWebView.instance.Show(RentazaConstants.instance.moreInfoURL);
			}
		} else {
			ControllerPopup.instance.Show(Localization.Get("InternetConnectionRequired"), true, 2.0f);
		}
	}

	/// <summary>
	/// Raises the same event as OpenMoreAppsSection but always opens the more-info page.
	/// </summary>
	public void HandleHomeButtonPress() {
		if(OnHomeButton != null) {
			OnHomeButton(InternetReachabilityChecker.instance.isInternetReachable);
		}
		if(InternetReachabilityChecker.instance.isInternetReachable) {
			ControllerWebView.instance.Show(RentazaConstants.instance.moreInfoURL);
		} else {
			ControllerPopup.instance.Show(Localization.Get("InternetConnectionRequired"), true, 2.0f);
		}
	}
	
	/// <summary>
	/// No reachability check here; ControllerWebView.Show shows the connection popup itself when
	/// offline with nothing cached.
	/// </summary>
	public void HandleLearnMoreButtonPress(){
		ControllerWebView.instance.Show(RentazaConstants.instance.moreInfoURL);
	}

	#region cloned from My Rentaza
	/// <summary>
	/// Reachability is checked in a coroutine, so the event and either the composer or the popup
	/// run later in the callback, not during the press.
	/// </summary>
	public  void HandleEmailButtonPress() {
		StartCoroutine(WebUtils.CheckInternetReachability(delegate(bool isReachable){
			if(isReachable) {
				if(OnEmailButton != null) {
					OnEmailButton(true);
				}
				
				// Make app title e.g. Rentaza Arabic Words.
				string appTitle = Localization.Get(RentazaConstants.rentazaApp.appNamePrefix + " " + RentazaConstants.rentazaApp.appName);
				// Falls back to the raw prefix-and-name text when the localized lookup comes back
				// empty.
				if(string.IsNullOrEmpty(appTitle)) appTitle = RentazaConstants.rentazaApp.appNamePrefix + " " + RentazaConstants.rentazaApp.appName;

				// The recipient depends on the store selection; the subject is the localized
				// greeting with the title, and the body joins localized lines with device model,
				// OS, app version and screen DPI.
				ComposeEmail((StoreSelection.store == StoreSelection.Store.ChineseStore || StoreSelection.store == StoreSelection.Store.ChineseGooglePlay) ? "service@partner-store.example" : "support@app-vendor.example",
					// Hi Rentaza Arabic Words: ({0 ChooserAppNameOrLocalizedPlaceholder})
					string.Format(Localization.Get("EmailGreetings", false), appTitle),
					// We love to hear...
					Localization.Get("EmailWeLoveToHear") + " \n\n" +
					// Your frustration...
					string.Format(Localization.Get("EmailFrustration",false), Localization.Get(emailMessageApp))
					// You might like to add some details
					+ "\n" + Localization.Get("EmailIssue")
					+ " \n\n\n\n\n\n\n\n\n\n"
					// Sent from: iPad\n
					+ Localization.Get("EmailSentFrom") + ": " + SystemInfo.deviceModel + "\n"
					// iPhone OS 5.1.1\n
					+ SystemInfo.operatingSystem + "\n"
					// App Version:
					+ Localization.Get("EmailAppVersion") + ": " + RentazaConstants.instance.appVersion + "\n"
					// Screen Density
					+ Localization.Get("EmailScreenDensity") + ": " + BRILELORUtils.actualDPI + " DPI"
				);
			} else {
				if(OnEmailButton != null) {
					OnEmailButton(false);
				}			
				ControllerPopup.instance.Show(Localization.Get("InternetConnectionRequired"), true, 2.0f);
			}
		}));
	}
	
	private string EscapeUrl(string url) {
		return WWW.EscapeURL(url).Replace("+", "%20");
	}
	
	private void ComposeEmail(string to, string subject, string body) {
		// Argument order differs: ComposeEmail takes to, subject, body, while SendMail receives
		// subject, body, to.
		EmailComposer.instance.SendMail(subject, body, to);
	}
	#endregion

	/// <summary>
	/// Raises OnRateButton like ShowAppStorePage, then opens the fixed social page in the web view
	/// with its own header, or the popup when offline.
	/// </summary>
	public void HandleFacebookButtonPress(){
		if(OnRateButton != null) {
			OnRateButton(InternetReachabilityChecker.instance.isInternetReachable);
		}
		if(InternetReachabilityChecker.instance.isInternetReachable) {
			ControllerWebView.instance.Show("https://www.facebook.com/ExampleKidsApps","Rentaza on Facebook");
		} else {
			ControllerPopup.instance.Show(Localization.Get("InternetConnectionRequired"), true, 2.0f);
		}
	}
	
	public void ShowAppStorePage(){
		if(OnRateButton != null) {
			OnRateButton(InternetReachabilityChecker.instance.isInternetReachable);
		}

		if(InternetReachabilityChecker.instance.isInternetReachable) {
			// The store page opens through Application.OpenURL, outside the in-app web view.
			Application.OpenURL(RentazaConstants.rentazaApp.storeURL);
		} else {
			ControllerPopup.instance.Show(Localization.Get("InternetConnectionRequired"), true, 2.0f);
		}
	}

	public void HandleSFXTogglePress(){
		// Blocks writes to UserSettings until the stored values have first been copied in;
		// UIToggle.current is the toggle whose change is being handled.
		if(!alreadyAppliedInitValuesForToggles) return;
		UIToggle tog = UIToggle.current;
		if(tog) UserSettings.sfxEnabled = tog.value;
	}

	public void HandleVoiceOverTogglePress(){
		if(!alreadyAppliedInitValuesForToggles) return;
		UIToggle tog = UIToggle.current;
		if(tog) UserSettings.voiceOverEnabled = tog.value;
	}

	public void HandleExtendedStoryTellingVoiceOverTogglePress(){
		if(!alreadyAppliedInitValuesForToggles) return;
		UIToggle tog = UIToggle.current;
		if(tog) UserSettings.extendedStoryTellingVoiceOverEnabled = tog.value;
	}

	public void HandleMusicTogglePress(){
		if(!alreadyAppliedInitValuesForToggles) return;
		UIToggle tog = UIToggle.current;
		if(tog) UserSettings.musicEnabled = tog.value;
	}

	public void HandleSpeechAndTextTogglePress(){
		if(!alreadyAppliedInitValuesForToggles) return;
		UIToggle tog = UIToggle.current;
		if(tog) UserSettings.speechAndTextEnabled = tog.value;
	}

	public void HandleCreditsButtonPress(){
		ControllerCreditsPanel.instance.Show();
	}
	
	public void HandlePrivacyPolicyButtonPress(){
		ControllerPrivacyPolicyPanel.instance.Show();
	}
	
	bool closed = true; //false is opening, true is closed
	/// <summary>
	/// Trace: the first call sees closed true, schedules nothing and sets it false; the second sees
	/// false, schedules Relock after 0.6 s and sets it true, so Relock runs on every second call.
	/// </summary>
	public void ReinitLinkAsked() {
		linkAsked = false;
		
		if(!closed) {
			Invoke ("Relock", 0.6f);
		}
		closed = !closed;
		
	}

	/// <summary>
	/// Returns the tray to the question state with a fresh problem.
	/// </summary>
	void Relock() {
		panelMathProblemContainer.active = true;
		panelSettingsContainer.active = false;
		InitMathProblem();
	}

	// --------- SideBars Show/Hide code -------------
	/* 
	 * Code cloned from ControllerSideBar.cs 
	 */

	private UnityEngine.Collider _parentCollider;

	/// <summary>
	/// Lazily cached collider of the parent object; it is disabled while the tray is hidden and
	/// re-enabled on Show.
	/// </summary>
	private UnityEngine.Collider parentCollider { get {
			if(_parentCollider == null) {
				// Selecting the Parent Collider, for disabling when the SideBar is hided.
				_parentCollider = transform.parent.GetComponent<UnityEngine.Collider>();
			}
			
			return _parentCollider;
		}
	}
	
	private bool hidden = false;
	public bool isHidden {
		get { return hidden; }
	}
	
	/// <summary>
	/// Local y of the clickable panel when it was hidden; Show moves back to this value.
	/// </summary>
	private float positionBeforeHide;

	public delegate void OnHideStatusChangedHandler();
	public OnHideStatusChangedHandler OnTrayHide;
	public OnHideStatusChangedHandler OnTrayShow;

	/// <summary>
	/// Does nothing when already hidden, and then the callback is not run either. Records y and
	/// slides the panel to local y 100 over 0.6 s with the tween named "ShowHide", so Show can stop
	/// it midway.
	/// </summary>
	public void Hide(bool animated = true, System.Action callback = null) {
		if(!hidden) {
			parentCollider.enabled = false;
			positionBeforeHide = clickablePanel.transform.localPosition.y;
			// The callback runs when the tween finishes; a non-animated hide calls OnHideComplete
			// itself.
			this.onTrayHiddenCallback = callback;
			if(animated) {
				iTween.StopByName(clickablePanel,"ShowHide");
				iTween.MoveTo(clickablePanel, iTween.Hash("y",100f, "time", 0.6f, "easetype", iTween.EaseType.easeInBack,
				                                                 "islocal", true, "name", "ShowHide", 
				                                                 "oncomplete","OnHideComplete","oncompletetarget",this.gameObject));
			} else {
				Vector3 pos = clickablePanel.transform.localPosition;
				pos.y = 100;
				clickablePanel.transform.localPosition = pos;
			}
			hidden = true;
			if(OnTrayHide != null) OnTrayHide();
			// Runs after the flag and OnTrayHide, so in both paths the callback comes after
			// OnTrayHide.
			if(!animated) OnHideComplete();
		}
	}

	private System.Action onTrayHiddenCallback;

	/// <summary>
	/// Goes through the lazy instance and does nothing when no panel exists in the scene.
	/// </summary>
	public static void HideInstance(bool animated = true, System.Action callback = null) {
		if(instance != null) instance.Hide(animated, callback);
	}
	
	/// <summary>
	/// Does nothing unless hidden; stops a running hide tween by name before easing back to the
	/// recorded y.
	/// </summary>
	public void Show( bool animated = true) {
		if(hidden){
			parentCollider.enabled = true;
			if(animated) {
				iTween.StopByName(clickablePanel,"ShowHide");
				iTween.MoveTo(clickablePanel, iTween.Hash("y", positionBeforeHide, "time", 0.6f, "easetype", iTween.EaseType.easeOutBack, 
				                              "islocal", true, "name", "ShowHide"));
			} else {
				Vector3 pos = clickablePanel.transform.localPosition;
				pos.y = positionBeforeHide;
				clickablePanel.transform.localPosition = pos;
			}
			hidden = false;
			if(OnTrayShow != null) OnTrayShow();
		}
	}
	
	public static void ShowInstance(bool animated = true) {
		if(instance != null) instance.Show(animated);
	}

	/// <summary>
	/// Also the iTween oncomplete target, which is reached by name, so its name must stay.
	/// </summary>
	private void OnHideComplete() {
		if(onTrayHiddenCallback != null) onTrayHiddenCallback();
	}

	#region SINGLETON INSTANCE
	
	/// <summary>
	/// Found with FindObjectOfType and cached; while no panel exists it returns null and searches
	/// again on the next access.
	/// </summary>
	public static ControllerSettingsPanel instance {
		get {
			if(_instance == null) {
				_instance = FindObjectOfType<ControllerSettingsPanel>();
			}
			return _instance;
		}
	}
	
	#endregion
}
