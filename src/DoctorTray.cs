/*
 * Controls the doctor's instrument tray and the sliding vowels tray as a scene-wide singleton.
 * Instruments live in a list where slot n-1 belongs to the instrument type whose enum value is n.
 * ShowInstrument activates one unused instrument, hides the other unused ones and marks the shown
 * one used. Before an instrument is shown or the vowels tray opens, the tray sprite and its
 * shadows are switched on or off from the current examination step and patient type. The vowels
 * tray slides with iTween to a top or left target chosen by rods or finger mode, slides out before
 * a delayed deactivation, and its sprites can be moved between the patient's sorting layer and the
 * tray layers.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Holds all the different possible instruments for the kid doctor.
/// </summary>
public class DoctorTray : MonoBehaviour {

    //------------------------------------------------------------------------------

    //Holds all the instruments in the player's tray
    public List<DoctorInstrument> instruments;

    //Shown for Vowels
    public GameObject vowelsTray;
    /// <summary>
    /// Slide-in target for the top placement; the two left targets below serve the left placement
    /// in rods mode and finger mode respectively.
    /// </summary>
    public Transform vowelsTrayTargetIn;
    public Transform vowelsTrayTargetInOnLeft;
    public Transform vowelsTrayTargetInOnLeftFingerMode;

    /// <summary>
    /// Off-screen point the tray slides to in closeVowelsTray and snaps to in InstaCloseVowelsTray.
    /// </summary>
    public Transform vowelsTrayTargetOut;

    /// <summary>
    /// Shadows under the vowels tray: one for the left placement and, for the top placement,
    /// separate ones for rods and finger mode.
    /// </summary>
    public GameObject shadowOnLeft;
    public GameObject shadowOnTop;
    public GameObject shadowOnTopFingerModeTray;

    /// <summary>
    /// After OnModeSelected exactly one of these is active: the toy container in rods mode, the
    /// finger container otherwise.
    /// </summary>
    public GameObject vowelsTrayToyModeContainer;
    public GameObject vowelsTrayFingerModeContainer;

    //Instruments tray
    public bool showingInstrumentsTrayEnabled = true;
    /// <summary>
    /// Cached in Start, or fetched on first use if ToggleInstrumentTrayAsNeeded runs earlier; with
    /// showingInstrumentsTrayEnabled it shows or hides the tray itself.
    /// </summary>
    SpriteRenderer instrumentsTraySpriterenderer;

    /// <summary>
    /// Moved together between sorting layers by SwitchToPatientLayer and SwitchToTrayLayer; each of
    /// the three sets gets its own layer name there.
    /// </summary>
    public SpriteRenderer[] spriteRenderers;
    public SpriteRenderer[] spriteRenderersVowelsTray;
    public RenderTextMeshProOnSpriteLayer[] fingerModeLetterSorters;

    /// <summary>
    /// Last placement passed to openVowelsTray, starting at Top; OnModeSelected reads it to
    /// re-place the tray and its shadows.
    /// </summary>
    VowelsTrayPosition vowelTrayPosition = VowelsTrayPosition.Top;
    /// <summary>
    /// True from openVowelsTray until closeVowelsTray; OnModeSelected restores shadows only while
    /// it is set.
    /// </summary>
    bool vowelsTrayShouldBeOpen;

    //------------------------------------------------------------------------------

    //Singleton instance
    protected static DoctorTray _instance = null;
    
    /// <summary>
    /// Found with FindObjectOfType on first access and cached; if none exists it logs a warning and
    /// returns null, which ExaminationStep.instrument checks for.
    /// </summary>
    public static DoctorTray instance
    {
    
        get
        {
            if(_instance == null)
            {
                _instance = (DoctorTray)FindObjectOfType( typeof( DoctorTray ) );
                
                if( _instance == null )
                {
                        Debug.Log( "Warning: there should always be an instance of DoctorTray in the scene." );
                }
            }
            
            return _instance;
        }
    }

    //------------------------------------------------------------------------------

    void OnEnable ()
    {
        // Shadows start hidden whenever the tray is enabled; openVowelsTray or OnModeSelected turn
        // the right one back on.
        shadowOnLeft.SetActive(false);
        shadowOnTop.SetActive(false);
        shadowOnTopFingerModeTray.SetActive(false);
    }

    //Use this for initialization
    void Start () {
        shadowOnLeft.SetActive(false);
        shadowOnTop.SetActive(false);
        shadowOnTopFingerModeTray.SetActive(false);

        // The Inspector flag hides the tray sprite at start; later ToggleInstrumentTrayAsNeeded
        // calls overwrite the flag from the examination step.
        instrumentsTraySpriterenderer = GetComponent<SpriteRenderer>();
        if(!showingInstrumentsTrayEnabled)
        {
            instrumentsTraySpriterenderer.enabled = false;
        }
        
    }

    //------------------------------------------------------------------------------

    //Return the instrument associated with the passed in type.
    public DoctorInstrument GetInstrumentByType(InstrumentType targetType ) {
        
        DoctorInstrument targetInstrument = null;

        // The loop never breaks, so with duplicate types the last match wins; the result is null
        // when nothing matches.
        for (int i = 0; i < instruments.Count ; i++) {

            if (instruments[i] != null && instruments[i].instrumentType == targetType) {
                targetInstrument = instruments[i];
            }
        }

        return targetInstrument;
    }

    //------------------------------------------------------------------------------

    public void DisableAllInstruments() {

        for (int i = 0; i < instruments.Count; i++) {
            var instrument = instruments[i];

            if (instrument != null) {
                instrument.gameObject.SetActive(false);
            }
        }
    }

    //------------------------------------------------------------------------------

    /// <summary>
    /// Sets the used flag of the tray's instruments of the given type.
    /// </summary>
    /// <param name="instrumentType">Instrument type.</param>
    /// <param name="used">If set to <c>true</c> used has been set, else set to false.</param>
    public void SetinstrumentUsed(InstrumentType instrumentType, bool used) {

        // Applies the flag to every non-null entry of that type in the list.
        for (int i = 0; i < instruments.Count; i++) {

            var instrument = instruments[i];

            if (instrument != null && instrument.instrumentType == instrumentType) {
                instrument.used = used;
            }
        }

    }

    //------------------------------------------------------------------------------

    public void ShowInstrument( InstrumentType instrumentType ) {

        Debug.Log ("ShowInstrument():instrumentType:" + instrumentType);

        // Enum values are one ahead of list slots: a type whose value is 3 maps to instruments[2].
        var instrumentIndex = (int)instrumentType - 1;

        // Runs before the None check so the tray sprite and shadows follow the current step even
        // when no instrument is shown.
        ToggleInstrumentTrayAsNeeded();

        if (instrumentType != InstrumentType.None) {

            for (int i = 0; i < instruments.Count; i++) {

                var instrument = instruments[i];

                // Instruments already used keep whatever active state they have.
                if (instrument != null && !instrument.used) {

                    // The chosen slot turns on; other unused instruments turn off unless flagged
                    // to stay. Example: with index 1, slot 1 turns on, slot 0 turns off unless it
                    // stays, and a used slot 2 is untouched.
                    if (i == instrumentIndex || !instruments[i].stayInSceneWhenSwitchingInstruments) {
                        instruments[i].gameObject.SetActive(i == instrumentIndex);
                    }

                }

            }

            // Marking it used means the next ShowInstrument call leaves it active instead of
            // switching it off.
            if (instrumentIndex < instruments.Count && instruments[instrumentIndex] != null) {
                instruments[instrumentIndex].used = true;
            }
        }
    }

    //------------------------------------------------------------------------------

    private void ToggleInstrumentTrayAsNeeded() {
        
        // The tray is hidden for steps without an instrument and for the TongueBoy patient, and
        // shown otherwise; openVowelsTray and OnModeSelected read the resulting flag.
        if (ExaminationController.instance.GetCurrentExaminationStep().instrumentType == InstrumentType.None ||
            ExaminationController.instance.patientType == PatientType.TongueBoy) {
            
            showingInstrumentsTrayEnabled = false;
        
        } else {
            
            showingInstrumentsTrayEnabled = true;
        
        }
        
        // Can run from ShowInstrument or openVowelsTray before Start has cached the renderer.
        if( instrumentsTraySpriterenderer == null )
        {
            instrumentsTraySpriterenderer = GetComponent<SpriteRenderer>();
        }

        if( !showingInstrumentsTrayEnabled )
        {
            instrumentsTraySpriterenderer.enabled = false;
            // Hiding the tray also hides every vowels tray shadow.
            shadowOnLeft.SetActive(false);
            shadowOnTop.SetActive(false);
            shadowOnTopFingerModeTray.SetActive(false);
        }
        else
        {
            instrumentsTraySpriterenderer.enabled = true;
        }
    }

    public void UnlinkInstrument(InstrumentType instrumentType) {
        
        if( instrumentType != InstrumentType.None ) {

            Debug.Log("UnlinkInstrument()," + "instrumentType:" + instrumentType );
            var instrumentIndex = (int)instrumentType - 1;

            // With no parent the instrument stays in world space and no longer moves with the
            // tray; the slot uses the same value-minus-one mapping as ShowInstrument.
            instruments[instrumentIndex].transform.parent = null;
        }
    }
    
    public void openVowelsTray(VowelsTrayPosition paramVowelTrayPosition)
    {
        // Cancels a pending DisableVowelsTray from closeVowelsTray; otherwise reopening within 0.5
        // s would switch the tray off while it opens.
        CancelInvoke("DisableVowelsTray");
        
        vowelTrayPosition = paramVowelTrayPosition;
        shadowOnTopFingerModeTray.SetActive(false);
        
        vowelsTray.gameObject.SetActive(true);
        // Stops a closing slide still in progress so two tweens do not drive the tray at once.
        iTween.Stop(vowelsTray);
        vowelsTrayShouldBeOpen = true;

        Debug.Log ("openVowelsTray(),ExaminationController.instance.GetCurrentExaminationStep().instrumentType:" + ExaminationController.instance.GetCurrentExaminationStep().instrumentType);
        // Refreshes showingInstrumentsTrayEnabled, which decides below whether the tray slides in
        // and gets a shadow.
        ToggleInstrumentTrayAsNeeded();

        if (vowelTrayPosition == VowelsTrayPosition.Left)
        {
            // With the instrument tray hidden, the vowels tray is activated but not moved, and no
            // shadow appears.
            if( showingInstrumentsTrayEnabled ) {

                // Rods and finger mode use different left targets; both slide in over 0.6 s with
                // no delay.
                if (BRILELORManager.instance.withRods)
                {
                    vowelsTray.GetOrAddComponent<PositionTweenable>().TweenXYPosition(
                            vowelsTrayTargetInOnLeft
                            , 0.6f
                            , 0
                            , iTween.EaseType.easeOutExpo
                    );
                }
                else
                {
                    vowelsTray.GetOrAddComponent<PositionTweenable>().TweenXYPosition(
                            vowelsTrayTargetInOnLeftFingerMode
                            , 0.6f
                            , 0
                            , iTween.EaseType.easeOutExpo
                    );
                }

                shadowOnLeft.SetActive(true);
            }

            shadowOnTop.SetActive(false);
            shadowOnTopFingerModeTray.SetActive(false);
        }
        else
        {
            shadowOnLeft.SetActive(false);

            if( showingInstrumentsTrayEnabled )
            {

                vowelsTray.GetOrAddComponent<PositionTweenable>().TweenXYPosition(
                        vowelsTrayTargetIn
                        , 0.6f
                        , 0
                        , iTween.EaseType.easeOutExpo
                );

                // The rods shadow shows when withRods is set, the finger-mode shadow otherwise.
                shadowOnTop.SetActive(BRILELORManager.instance.withRods);
                shadowOnTopFingerModeTray.SetActive(!BRILELORManager.instance.withRods);
            }
        }
    }

    /// <summary>
    /// Called when rods or finger mode changes: swaps the letter containers and, while the tray
    /// should be open, re-applies the shadow openVowelsTray would choose.
    /// </summary>
    public void OnModeSelected()
    {
        shadowOnTopFingerModeTray.SetActive(false);

        var isRodsMode = BRILELORManager.instance.withRods;

        // A left-placed tray snaps to the new mode's target at once, with no tween; this is
        // skipped while Tongue.instance is set.
        if (!Tongue.instance && vowelTrayPosition == VowelsTrayPosition.Left)
        {
            iTween.Stop(vowelsTray);

            if (isRodsMode)
            {
                vowelsTray.transform.position = vowelsTrayTargetInOnLeft.position;
            }
            else
            {
                vowelsTray.transform.position = vowelsTrayTargetInOnLeftFingerMode.position;
            }
        }

        vowelsTrayToyModeContainer.SetActive(isRodsMode);
        vowelsTrayFingerModeContainer.SetActive(!isRodsMode);

        // With the tray closed no shadow comes back; the finger-mode top shadow was already
        // cleared above.
        if (!vowelsTrayShouldBeOpen){
            return;
        }

        if (vowelTrayPosition == VowelsTrayPosition.Left)
        {
            // Uses the flag from the last ToggleInstrumentTrayAsNeeded call instead of recomputing
            // it.
            if( showingInstrumentsTrayEnabled ) {

                shadowOnLeft.SetActive (true);
            }

            shadowOnTop.SetActive(false);
            shadowOnTopFingerModeTray.SetActive(false);
        }
        else
        {
            shadowOnLeft.SetActive(false);

            if (showingInstrumentsTrayEnabled)
            {
                shadowOnTop.SetActive(BRILELORManager.instance.withRods);
                shadowOnTopFingerModeTray.SetActive(!BRILELORManager.instance.withRods);
            }
        }
    }

    /// <summary>
    /// Snaps off-screen and deactivates at once; vowelsTrayShouldBeOpen and any pending
    /// DisableVowelsTray are left as they are.
    /// </summary>
    public void InstaCloseVowelsTray()
    {
        vowelsTray.transform.position = vowelsTrayTargetOut.position;
        vowelsTray.gameObject.SetActive(false);
    }
    
    public void closeVowelsTray() {
        
        // Cleared first so an OnModeSelected call during the slide-out brings back no shadow.
        vowelsTrayShouldBeOpen = false;
        iTween.Stop(vowelsTray);

        vowelsTray.GetOrAddComponent<PositionTweenable>().TweenXYPosition(
                vowelsTrayTargetOut
                , 0.4f
                , 0
                , iTween.EaseType.easeOutExpo
        );

        shadowOnLeft.SetActive (false);
        shadowOnTop.SetActive(false);
        shadowOnTopFingerModeTray.SetActive(false);
        // The 0.4 s slide ends before the 0.5 s deactivation; cancelling first keeps a single
        // pending call.
        CancelInvoke("DisableVowelsTray");
        Invoke("DisableVowelsTray", 0.5f);
    }

    void DisableVowelsTray()
    {
        vowelsTray.gameObject.SetActive(false);
    }

    public void SwitchToPatientLayer()
    {
        // Tray sprites join the patient's layer, patient_3 for OutsideProblemsGirl and patient_1
        // for every other patient, while finger-mode letters go to Default.
        string patientSortingLayer = "patient_1";
        if (ExaminationController.instance.patientType == PatientType.OutsideProblemsGirl)
        {
            patientSortingLayer = "patient_3";
        }

        for (int i = 0; i < spriteRenderers.Length; i++)
        {
            spriteRenderers[i].sortingLayerName = patientSortingLayer;
        }

        for (int i = 0; i < spriteRenderersVowelsTray.Length; i++)
        {
            spriteRenderersVowelsTray[i].sortingLayerName = patientSortingLayer;
        }

        for (int i = 0; i < fingerModeLetterSorters.Length; i++)
        {
            fingerModeLetterSorters[i].SetSortingLayer("Default");
        }
    }

    public void SwitchToTrayLayer()
    {
        // Restores the dedicated layers: DoctorTray for the main sprites, VowelsTray for the
        // vowels tray sprites and finger-mode letters.
        for (int i = 0; i < spriteRenderers.Length; i++)
        {
            spriteRenderers[i].sortingLayerName = "DoctorTray";
        }

        for (int i = 0; i < spriteRenderersVowelsTray.Length; i++)
        {
            spriteRenderersVowelsTray[i].sortingLayerName = "VowelsTray";
        }

        for (int i = 0; i < fingerModeLetterSorters.Length; i++)
        {
            fingerModeLetterSorters[i].SetSortingLayer("VowelsTray");
        }
    }
}
