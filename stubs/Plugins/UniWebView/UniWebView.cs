// Stand-in for the UniWebView plugin: UniWebView (the native web view, shown here as printed lines).
using System.IO;
using UnityEngine;

/// <summary>
/// Loads a page or an HTML string and reports the load on the next frame (a file: URL succeeds when
/// the file exists; other URLs are not fetched and report success). Show and Hide print what the
/// player would see; the back key asks OnWebViewShouldClose and closes the view if it agrees.
/// </summary>
public class UniWebView : MonoBehaviour
{
    public delegate void LoadCompleteDelegate(UniWebView webView, bool success, string errorMessage);
    public delegate bool WebViewShouldCloseDelegate(UniWebView webView);

    public event LoadCompleteDelegate OnLoadComplete;
    public event WebViewShouldCloseDelegate OnWebViewShouldClose;

    public bool autoShowWhenLoadComplete;
    public UniWebViewEdgeInsets insets = new UniWebViewEdgeInsets(0, 0, 0, 0);

    private bool shown;
    private bool loadPending;
    private bool loadSuccess;
    private string loadError;

    public void Load(string url)
    {
        EngineHost.Print("[web] load " + url);
        loadSuccess = true;
        loadError = null;
        if (url != null && url.StartsWith("file:"))
        {
            string path = new System.Uri(url).LocalPath;
            if (!File.Exists(path))
            {
                loadSuccess = false;
                loadError = "File not found: " + path;
            }
        }
        loadPending = true;
    }

    public void LoadHTMLString(string htmlString, string baseUrl)
    {
        EngineHost.Print("[web] load html " + (htmlString ?? "").Length + " chars, base " + baseUrl);
        loadSuccess = true;
        loadError = null;
        loadPending = true;
    }

    public void Stop()
    {
        loadPending = false;
    }

    public void Show()
    {
        if (shown)
            return;
        shown = true;
        EngineHost.Print("[web] show");
    }

    public void Hide()
    {
        if (!shown)
            return;
        shown = false;
        EngineHost.Print("[web] hide");
    }

    public void EvaluatingJavaScript(string javaScript)
    {
        EngineHost.Print("[web] js " + javaScript);
    }

    void Update()
    {
        if (loadPending)
        {
            loadPending = false;
            if (OnLoadComplete != null)
                OnLoadComplete(this, loadSuccess, loadError);
            if (loadSuccess && autoShowWhenLoadComplete)
                Show();
        }

        if (shown && Input.GetKeyUp(KeyCode.Escape))
        {
            bool shouldClose = OnWebViewShouldClose == null || OnWebViewShouldClose(this);
            if (shouldClose)
            {
                Hide();
                Destroy(this);
            }
        }
    }
}
