/*
 * A toggle button that flips BRILELORManager's withRods mode and shows the toys and finger images
 * in swapped positions, scales and tints. Init decides whether the button appears at all, snaps
 * the layout to the manager's current mode and schedules a delayed slide-in. Update then watches
 * withRods and animates whenever it differs from the shown state, so a change made anywhere is
 * reflected. Show, Hide, Activate and Unactivate drive the slide tween and the click collider; the
 * static wrappers do nothing without an instance.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class SwitchPlayButton : MonoBehaviour {

    public delegate void OnChangedModeHandler();

    private static SwitchPlayButton _instance;
    private static readonly string PLAY_MODE_SELECTED_KEY = "PlayModeSelected";

    public static SwitchPlayButton instance {
        get {
            if (_instance == null) {
                _instance = FindObjectOfType<SwitchPlayButton>();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Stored as the mere presence of a PlayerPrefs key. Setting true stores 1 and setting false
    /// deletes the key, so any stored value reads as true.
    /// </summary>
    public static bool playModeSelected {
        get {
            return PlayerPrefs.HasKey(PLAY_MODE_SELECTED_KEY);
        }
        set {
            if (value) {
                PlayerPrefs.SetInt(PLAY_MODE_SELECTED_KEY, 1);
            } else {
                PlayerPrefs.DeleteKey(PLAY_MODE_SELECTED_KEY);
            }
        }
    }

    public GameObject toysContent;
    public GameObject fingerContent;
    public UILabel label;
    public Transform currentMode;
    public Transform alternativeMode;
    public List<AudioClip> sounds;
    public bool showAtStart = true;
    [SerializeField]
    private float delayBeforeShowAtStart = 1.2f;
    private AudioSource _audioSource;
    private bool currentStateToys;
    private TweenPosition _tweenPosition;
    private Collider _collider;
    public OnChangedModeHandler OnChangedMode;
    private bool hasBeenHidden;
    private float tweenTime = 0.6F;

    // Accessors
    private AudioSource audioSource {
        get {
            if (_audioSource == null) {
                _audioSource = GetComponent<AudioSource>();
            }
            return _audioSource;
        }
    }

    private TweenPosition tweenPosition {
        get {
            if (_tweenPosition == null) {
                _tweenPosition = GetComponent<TweenPosition>();
            }
            return _tweenPosition;
        }
    }

    private Collider collider {
        get {
            if (_collider == null) {
                _collider = GetComponent<Collider>();
            }
            return _collider;
        }
    }

    private void Awake() {
        // In-store demo builds mark a play mode as chosen before Start runs Init, so the button
        // can appear in those builds.
        if (StoreSelection.store == StoreSelection.Store.InStoreDemo) {
            playModeSelected = true;
        }
    }

    private void Start() {
        if (instance == null) {
            _instance = this;
        }
        Init();
    }

    /// <summary>
    /// Shown only when a BRILELORManager exists, a play mode has been chosen and the build is not the
    /// QVC demo; otherwise the object is deactivated. The state is snapped without animation so the
    /// delayed Show reveals the right layout.
    /// </summary>
    public void Init() {
        if (BRILELORManager.instance != null && playModeSelected && StoreSelection.store != StoreSelection.Store.QVCDemo) {
            gameObject.SetActive(true);
            UpdateState(BRILELORManager.instance.withRods, false);
            Invoke("ShowOnStart", delayBeforeShowAtStart);
        } else {
            gameObject.SetActive(false);
        }
    }

    private void ShowOnStart() {
        // A Hide before the delay elapses cancels the scheduled slide-in, and showAtStart set to
        // false leaves the button off-screen until Show is called.
        if (showAtStart && !hasBeenHidden) {
            Show();
        }
    }

    private void OnClick() {
        // When the manager is unlocked, a click flips withRods and plays a sound, and Update
        // notices the flip and animates. When it is locked, the click pulls the more-apps view and
        // raises OnChangedMode, but only if someone has subscribed.
        if (BRILELORManager.instance.unlocked) {
            BRILELORManager.instance.withRods = !BRILELORManager.instance.withRods;
            audioSource.PlayOneShotControlled(sounds, AudioType.Sound);
        } else {
            if (OnChangedMode != null) {
                Rentaza.CrossPromo.MoreAppsButtonView.PullInstance(null);
                OnChangedMode();
            }
        }
    }

    private void Update() {
        // Polling compares against currentStateToys, which UpdateState sets at its end, so each
        // mode change animates once.
        if (BRILELORManager.instance != null && BRILELORManager.instance.withRods != currentStateToys) {
            UpdateState(BRILELORManager.instance.withRods, true);
        }
    }

    private void UpdateState(bool withToys, bool animated = true) {
         // The animated path moves the selected image to currentMode and the other to
         // alternativeMode in local space over 0.6 seconds with an elastic ease, scaling them the
         // same way. The instant path copies world positions and local scales instead. Either way
         // the selected image ends white and the other half-grey at half alpha.
         if (animated) {
            iTween.MoveTo((withToys ? toysContent : fingerContent), iTween.Hash(
                "position", currentMode.localPosition,
                "islocal", true,
                "time", tweenTime,
                "easetype", iTween.EaseType.easeOutElastic
            ));
            iTween.MoveTo((withToys ? fingerContent : toysContent), iTween.Hash(
                "position", alternativeMode.localPosition,
                "islocal", true,
                "time", tweenTime,
                "easetype", iTween.EaseType.easeOutElastic
            ));
            iTween.ScaleTo((withToys ? toysContent : fingerContent), iTween.Hash(
                "scale", currentMode.localScale,
                "time", tweenTime,
                "easetype", iTween.EaseType.easeOutElastic
            ));
            iTween.ScaleTo((withToys ? fingerContent : toysContent), iTween.Hash(
                "scale", alternativeMode.localScale,
                "time", tweenTime,
                "easetype", iTween.EaseType.easeOutElastic
            ));
        } else {
            (withToys ? toysContent : fingerContent).transform.position = currentMode.position;
            (withToys ? fingerContent : toysContent).transform.position = alternativeMode.position;
            (withToys ? toysContent : fingerContent).transform.localScale = currentMode.localScale;
            (withToys ? fingerContent : toysContent).transform.localScale = alternativeMode.localScale;
        }
        (withToys ? toysContent : fingerContent).GetComponent<UITexture>().color = Color.white;
        (withToys ? fingerContent : toysContent).GetComponent<UITexture>().color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
        // Recording the shown mode stops Update from re-triggering the same transition every
        // frame.
        currentStateToys = withToys;
    }

    public void Hide() {
        // Disabling the collider blocks clicks during and after the slide-out. The hidden flag
        // stops the delayed ShowOnStart from bringing the button back.
        collider.enabled = false;
        hasBeenHidden = true;
        tweenPosition.PlayReverse();
    }

    public void Show() {
        // Show and Activate act only on an active object, so in builds where Init deactivated it
        // they do nothing.
        if (gameObject.activeSelf) {
            collider.enabled = true;
            tweenPosition.PlayForward();
        }
    }

    public void Unactivate () {
        collider.enabled = false;
    }

    public void Activate() {
        if (gameObject.activeSelf) {
            collider.enabled = true;
        }
    }
    
    public static void HideInstance () {
        if (instance != null) {
            instance.Hide();
        }
    }

    public static void ShowInstance () {
        if (instance != null) {
            instance.Show();
        }
    }

    public static void UnactivateInstance () {
        if (instance != null) {
            instance.Unactivate();
        }
    }

    public static void ActivateInstance () {
        if (instance != null) {
            instance.Activate();
        }
    }

    public static void InitInstance() {
        if (instance != null) {
            instance.Init();
        }
    }

}
