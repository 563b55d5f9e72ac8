// Stand-in for the UniWebView plugin's demo: UniWebDemo (the alert that UniWebViewCube asks for).
using UnityEngine;

public class UniWebDemo : MonoBehaviour
{
    public UniWebView webView;

    public void ShowAlertInWebview(float time, bool first)
    {
        if (webView == null)
            return;
        string message = (first ? "The cube hit the target after " : "The cube hit the target again after ")
            + time.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture) + " seconds.";
        webView.EvaluatingJavaScript("alert('" + message + "');");
    }
}
