/*
 * Shows a page in a UniWebView while pausing the game: Show sets Time.timeScale to 0 and disables
 * a blocking collider, and Hide restores both and deactivates the panel. Offline, Show can fall
 * back to HTML passed in, which ShowWithCacheInPlayerPrefs takes from PlayerPrefs or a Resources
 * text asset, and FillCache refreshes that stored copy after each online load with a cache key. A
 * close request from the native view runs Hide and drops the reference, so the next Show looks the
 * view up again.
 */
using UnityEngine;
using System.Collections;

public class ControllerWebView : MonoBehaviour {

	private static ControllerWebView _instance;
	
	public GameObject mainPanelGO;
	public UILabel headerLabel;
	
	private UniWebView webView;
	
	private int webViewInsetsTop = 40;
	private int webViewInsetsBottom;
	
	private bool isShowing = false;

	public Collider toDisableOnShow;

	public UniWebViewEdgeInsets edgeInsets;
	
	private bool isFirstInit = true;



	/// <summary>
	/// Uses the stored copy or the bundled default; if neither exists the HTML is empty, and an
	/// offline Show then only shows the connection popup.
	/// </summary>
	public void ShowWithCacheInPlayerPrefs(string targetURL, string cacheKey, string defaultHtmlResourcesPath, string headerLabelName = "") {
		string html = PlayerPrefs.GetString(cacheKey, string.Empty);
		if(string.IsNullOrEmpty(html)) {
			TextAsset defaultTextAsset = Resources.Load(defaultHtmlResourcesPath) as TextAsset;
			if(defaultTextAsset == null) {
				Debug.LogWarning("Missing default html in resources at: " + defaultHtmlResourcesPath);
			} else {
				html = defaultTextAsset.text;
			}
		}
		
		Show(targetURL, headerLabelName, html, cacheKey);
		
	}
	
	public void Show( string targetURL, string headerLabelName = "", string cachedHtml = "", string cacheKey = "" ) {		
		
		Debug.Log("ControllerWebView.Show()");
		
		bool isConnected = InternetReachabilityChecker.instance.isInternetReachable;
		// Offline with nothing cached: only the popup is shown, and the game is not paused.
		if(!isConnected && string.IsNullOrEmpty(cachedHtml)) {
			ControllerPopup.instance.Show(Localization.Get("InternetConnectionRequired"), true, 2.0f);
			return;
		}

		isShowing = true;
		Time.timeScale = 0;

		if(toDisableOnShow != null) toDisableOnShow.enabled = false;
		
		mainPanelGO.active = true;
		headerLabel.text = headerLabelName;
		
		// Reuses any UniWebView in the scene, else adds one to this object; Hide sets isFirstInit
		// so the next Show looks again.
		if (isFirstInit || webView == null) {

			webView = FindObjectOfType(typeof(UniWebView)) as UniWebView;
			if (webView == null) {
				webView = gameObject.AddComponent<UniWebView> ();
				webView.OnLoadComplete += OnLoadComplete;
				webView.OnWebViewShouldClose += OnWebViewShouldClose;
				webView.autoShowWhenLoadComplete = true;
			}

			// Subscribed once, so no second copy refuses the close that the first one accepted.
			webView.OnWebViewShouldClose -= OnWebViewShouldClose;
			webView.OnWebViewShouldClose += OnWebViewShouldClose;
			isFirstInit = false;
			
		}

		webView.insets = edgeInsets;
		webView.insets = edgeInsets;
		webView.autoShowWhenLoadComplete = true;

		if(isConnected) {
			webView.Load(targetURL);
			if(!string.IsNullOrEmpty(cacheKey)) StartCoroutine(FillCache(targetURL, cacheKey));
		} else {
			// Offline, the cached HTML is loaded with the target URL as its base.
			webView.LoadHTMLString(cachedHtml, targetURL);
		}

	}

	private IEnumerator FillCache(string targetURL, string cacheKey) {
		WWW www = new WWW(targetURL);
		yield return (www);
		// A failed or empty answer keeps the page stored before.
		if(string.IsNullOrEmpty(www.error) && !string.IsNullOrEmpty(www.text)) PlayerPrefs.SetString(cacheKey, www.text);
	}

	public void OnLoadComplete( UniWebView webView, bool success, string errorMessage ) {

		// A load finishing after Hide hides again, so the panel and native view end up closed.
		if(!isShowing) {
			Hide();
		} else if(webView != null) {
			webView.insets = edgeInsets;
		}
	}	
	
	bool OnWebViewShouldClose( UniWebView paramWebView ) {
		
		// Accepts a close only for the view this controller holds.
		if( paramWebView == webView) {
			OnNativeWebViewClosed();
			webView = null;
			return true;
		}
		
		return false;
		
	}	
	
	public void OnNativeWebViewClosed() {
		Hide();
	}

	public delegate void OnHideHandler();
	public OnHideHandler OnHide;

	public void Hide() {
		
		isShowing = false;
		if(toDisableOnShow != null) toDisableOnShow.enabled = true;
		Time.timeScale = 1;
		
		if(webView != null) {
			webView.autoShowWhenLoadComplete = false;
			webView.Stop();
			if(webView != null)
				webView.Hide();
			isFirstInit = true;
		}
		mainPanelGO.active = false;
		if(OnHide != null) OnHide();
	}

	#region SINGLETON INSTANCE
	
	public static ControllerWebView instance {
		get {
			if(_instance == null) {
				_instance = FindObjectOfType<ControllerWebView>();
			}
			return _instance;
		}
	}
	
	#endregion
}
