/*
 * Records the time when the cube starts. On each collision with the object named Target, it passes
 * the elapsed seconds and a first-hit flag to the demo, which shows an alert in the web view.
 */
using UnityEngine;

/// <summary>
/// This demo script is attached to a red cube, which will be triggered the physics simulation after touching the screen.
/// When it collides with another blue cube, a webview alert dialog will appear to notifi the collision details.
/// </summary>
public class UniWebViewCube : MonoBehaviour
{
    public UniWebDemo webViewDemo;
    private float startTime;
    private bool firstHit = true;

    // Use this for initialization
    void Start()
    {
        startTime = Time.time;
    }

    // Called when this cube collides with other objects.
    void OnCollisionEnter(Collision col)
    {
        // We only react to the blue cube, named "Target".
        if(col.gameObject.name == "Target") {
            webViewDemo.ShowAlertInWebview(Time.time - startTime, firstHit);
            firstHit = false;
        }
    }
}
