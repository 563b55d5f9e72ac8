/*
 * Shows a single message popup with an optional close button, OK button, auto-hide timer, grow-in
 * scale tween and fading background. Show fills the label, picks which buttons appear, re-anchors
 * the background and arms the timer. Close and Confirm hide the panel and then report false or
 * true to the callback stored by the latest Show.
 */
using UnityEngine;

public class ControllerPopup : MonoSingleton<ControllerPopup> {
    public delegate void ConfirmActionCallback( bool accepted );

    public GameObject mainPanelGO;
    public GameObject closeButtonGO;
    public GameObject okButtonGO;
    public GameObject fadeBG;
    public UIWidget panelBG;

    bool isShowing;
    public UILabel labelBody;
    ConfirmActionCallback confirmActionCallback;
    
    void Start() {
        HideInstantly();
    }

    public void Show( string bodyText, bool autoHide, float delay = 2f, bool closeButton = false, bool confirmPopup = false, ConfirmActionCallback callback = null ) {
        isShowing = true;
        // Cancelling any pending Hide lets a new message start its own timer, so the previous
        // popup's timer cannot close it early.
        CancelInvoke( "Hide" );

        labelBody.text = bodyText;

        // A confirm popup waits for the user's answer, so auto-hide is forced off.
        if( confirmPopup ) {
            if( autoHide ) {
                Debug.LogWarning( "A popup cannot be a confirm popup while being auto hide popup. Canceling auto hide." );
                autoHide = false;
            }
        }

        mainPanelGO.active = true;
        closeButtonGO.active = closeButton;

        okButtonGO.active = confirmPopup;
        UpdateBGAnchors( confirmPopup );

        if( autoHide ) {
            Invoke( "Hide", delay );
        }

        confirmActionCallback = callback;

        // Starting at 2% scale, the popup grows to full size over 0.6 seconds.
        gameObject.transform.localScale = Vector3.one * 0.02f;
        gameObject.GetOrAddComponent<ScaleTweenable>().TweenScale( 1f, 0.6f, 0, iTween.EaseType.easeOutExpo );

        if( fadeBG != null ) {
        	fadeBG.GetOrAddComponent<AlphaTweenable>().UpdateAlpha( 0f );
		    fadeBG.GetOrAddComponent<AlphaTweenable>().TweenAlpha( 0.5f, 1, 0, iTween.EaseType.easeOutExpo );
	    }
    }

    void UpdateBGAnchors( bool confirmPopup ) {
        // The background stretches down to the OK button when it is shown, and otherwise down to
        // the body label.
        panelBG.bottomAnchor.target = !confirmPopup ? labelBody.transform : okButtonGO.transform;
        panelBG.UpdateAnchors();

        panelBG.ResetAndUpdateAnchors();
    }

    /// <summary>
    /// Hide, including the timed call, does not notify the callback; only Close and Confirm do.
    /// </summary>
    public void Hide() {
        HideInstantly();
    }

    public void HideInstantly() {
        isShowing = false;

        Unactivate();
    }

    void Unactivate() {
        mainPanelGO.active = false;
    }

    public void Close() {
        Hide();
        if( confirmActionCallback != null ) {
            confirmActionCallback( false );
        }
    }

    public void Confirm() {
        Hide();
        if( confirmActionCallback != null ) {
            confirmActionCallback( true );
        }
    }
}
