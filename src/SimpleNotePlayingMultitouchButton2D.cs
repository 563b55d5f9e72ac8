/*
 * A note button that plays its clip once per press, from the mouse or from any of several fingers.
 * Update hit-tests every touch that begins or moves against the polygon collider. On a hit it
 * records the finger, plays the note through OnPress and runs OnMouseDown for the tint, the
 * optional dip and the listener message. inputAlreadyUsed blocks the note from replaying. It
 * clears when no touches remain, when the recorded finger lifts, or on mouse up.
 */
using UnityEngine;

[RequireComponent (typeof (Collider2D))]
[RequireComponent (typeof (AudioSource))]
[RequireComponent (typeof (SpriteRenderer))]
public class SimpleNotePlayingMultitouchButton2D : MonoBehaviour {
    
    #region public members

    public GameObject eventListenerGO;
    public Color defaultColor = Color.white;
    public string methodName = string.Empty;
    public int eventParamInt = -1;
    public bool moveDownOnPress = false;
    public bool changeColorOnPress = true;

    #endregion public members


    #region private members

    private SpriteRenderer[] renderers;
    private Collider2D collider;
    /// <summary>
    /// Holds only the most recent finger that hit the button. If finger 0 presses and finger 1 then
    /// slides on, the value becomes 1, and lifting finger 0 does not clear the gate.
    /// </summary>
    private int idOfFingerTouchingMeAtTouchBegan;
    public AudioClip sound;
    private Vector3 orgPos;

    private bool inputAlreadyUsed = false;

    #endregion

    void Awake()
    {
        renderers = GetComponentsInChildren<SpriteRenderer>();
    }

    void Start()
    {
        // The rest position is captured once in Start, so the dip always returns to where the
        // button stood when it started.
        orgPos = transform.localPosition;

        collider = GetComponent<Collider2D>();
    }

    void OnEnable()
    {
        foreach (SpriteRenderer sr in renderers)
        {
            sr.color = defaultColor;
        }

        if(!collider) {
            collider = GetComponent<Collider2D>();
        }

        collider.enabled = true;
    }

    void OnDisable()
    {
        collider.enabled = false;
    }

    void Update () {

        // With no finger on the screen and the mouse up the gate reopens, so the next press can
        // play the note again.
        if(Input.touchCount < 1 && !Input.GetMouseButton(0)) {
            inputAlreadyUsed = false;
        }

        for(int i = 0; i < Input.touchCount; ++i) {
            Touch touch = Input.GetTouch(i);
            // track touches as they move around the screen.
            if(touch.phase == TouchPhase.Began || touch.phase == TouchPhase.Moved) {
                Vector2 touchPosition = Camera.main.ScreenToWorldPoint(touch.position);
                // The cast requires the Collider2D to be a PolygonCollider2D; any other collider
                // type throws here on the first touch.
                bool touched = ((PolygonCollider2D)collider).OverlapPoint(touchPosition);

                if(touched) {
                    idOfFingerTouchingMeAtTouchBegan = touch.fingerId;
                    // OnMouseDown runs on every Began or Moved frame over the button, so the tint
                    // and listener message repeat while a finger slides, but OnPress plays the
                    // note only once.
                    OnPress();
                    OnMouseDown();
                }
            }
            if(touch.phase == TouchPhase.Ended) {
                if(touch.fingerId == idOfFingerTouchingMeAtTouchBegan) {
                    inputAlreadyUsed = false;
                }
            }
        }
    }

    void OnMouseDown()
    {
        Debug.Log("OnMouseDown()");

        if(!this.enabled) {
            return;
        }

        if(changeColorOnPress)
        {
        
            foreach (SpriteRenderer sr in renderers)
            {
                sr.color = new Color(Color.gray.r, Color.gray.g, Color.gray.b, defaultColor.a);
            }
        }

        if(moveDownOnPress) {
            // The button drops 0.0325 local units. CancelInvoke restarts the 0.5 s timer, so rapid
            // presses keep it down until half a second after the last one.
            transform.localPosition = new Vector3(orgPos.x, orgPos.y - 0.0325F, orgPos.z);
            CancelInvoke("SetBackToOrgPos");
            Invoke("SetBackToOrgPos",0.5F);
        }

        if(eventListenerGO && methodName != string.Empty)
        {
            eventListenerGO.SendMessage(methodName, eventParamInt);
        }
    }

    void SetBackToOrgPos() {
        transform.localPosition = orgPos;
    }

    /// <summary>
    /// For mouse input the note plays from OnMouseDrag, which runs every frame the button is held;
    /// the gate limits it to one play per press.
    /// </summary>
    void OnMouseDrag() {
        if(inputAlreadyUsed) {
            return;
        }
        inputAlreadyUsed = true;

        GetComponent<AudioSource>().clip = sound;
        GetComponent<AudioSource>().Play();
    }

    void OnPress() {
        if(inputAlreadyUsed) {
            return;
        }

        inputAlreadyUsed = true;

        GetComponent<AudioSource>().clip = sound;
        GetComponent<AudioSource>().Play();
    }

    void OnMouseUp()
    {
        if(!this.enabled) {
            return;
        }

        // Clearing the gate on release lets the next mouse press play again.
        inputAlreadyUsed = false;

        foreach (SpriteRenderer sr in renderers)
        {
            sr.color = defaultColor;
        }
    }
}
