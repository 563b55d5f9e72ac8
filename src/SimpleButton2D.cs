/*
 * A sprite button for 2D physics: pressing it greys all child sprites and sends methodName with
 * eventParamInt to the listener, and releasing it restores defaultColor. Enabling or disabling the
 * component turns the Collider2D on or off with it.
 */
using UnityEngine;

[RequireComponent (typeof (Collider2D))]
[RequireComponent (typeof (AudioSource))]
[RequireComponent (typeof (SpriteRenderer))]
public class SimpleButton2D : MonoBehaviour {
    public GameObject eventListenerGO;
    public Color defaultColor = Color.white;
    public string methodName = string.Empty;
    public int eventParamInt = -1;
    SpriteRenderer[] renderers;
    public AudioClip sound;
    Collider2D collider;

    void Awake()
    {
        renderers = GetComponentsInChildren<SpriteRenderer>();
    }

    void Start()
    {
        collider = GetComponent<Collider2D>();
    }

    void OnEnable()
    {
        foreach (SpriteRenderer sr in renderers)
        {
            sr.color = defaultColor;
        }

        // Start has not yet run on the first OnEnable, so the collider is fetched here too.
        if(!collider) {
            collider = GetComponent<Collider2D>();
        }

        collider.enabled = true;
    }

    void OnDisable()
    {
        collider.enabled = false;
    }

    void OnMouseDown()
    {
        Debug.Log("OnMouseDown()");

        if(!this.enabled) {
            return;
        }

        foreach (SpriteRenderer sr in renderers)
        {
            // The grey tint keeps the alpha of defaultColor.
            sr.color = new Color(Color.gray.r, Color.gray.g, Color.gray.b, defaultColor.a);
        }

        if(eventListenerGO && methodName != string.Empty)
        {
            eventListenerGO.SendMessage(methodName, eventParamInt);
        }
    }

    void OnMouseUp()
    {
        if(!this.enabled) {
            return;
        }

        foreach (SpriteRenderer sr in renderers)
        {
            sr.color = defaultColor;
        }
    }
}
