/*
 * A sprite button with a 3D collider: pressing it tints every child sprite grey and sends
 * methodName with eventParamInt to the listener object, and releasing it restores defaultColor.
 * The collider is switched on and off with the component, so a disabled button gets no clicks.
 */
using UnityEngine;using System.Collections;

[RequireComponent (typeof (BoxCollider))]
[RequireComponent (typeof (SpriteRenderer))]
[RequireComponent (typeof (AudioSource))]
public class SimpleButton : MonoBehaviour {
    public GameObject eventListenerGO;
    public Color defaultColor = Color.white;
    public string methodName = string.Empty;
    public int eventParamInt = -1;
    SpriteRenderer[] renderers;
    public AudioClip sound;
    BoxCollider collider;

    void Awake()
    {
        renderers = GetComponentsInChildren<SpriteRenderer>();
    }

    void Start()
    {
        collider = GetComponent<BoxCollider>();
    }

    void OnEnable()
    {
        foreach (SpriteRenderer sr in renderers)
        {
            sr.color = defaultColor;
        }

        // Awake runs before OnEnable, but Start runs after the first OnEnable, so the collider is
        // looked up here as well.
        if(!collider) {
            collider = GetComponent<BoxCollider>();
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
            // Only the RGB becomes grey; the alpha stays that of defaultColor, so a
            // half-transparent button stays half-transparent while pressed.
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
