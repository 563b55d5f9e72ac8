/*
 * Runs one fixed spelling round as a chain of coroutines. Start waits for a skull touch or a timer
 * and zooms the camera in, then WaitFor shows a gapped word and listens for rods.
 * HandleRodsDetected checks the first detected rod against the waiting list. On a match it
 * unsubscribes and starts that entry's coroutine, which animates an instrument and ends by calling
 * WaitFor for the next word. The chain runs pinch (or the punch detour), cut, two steps of clean
 * and two of cover, then zooms out. waitingActions, nbMistakes and the pending GiveHints invoke
 * always belong to the latest WaitFor.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GameManager : MonoBehaviour
{
    private Camera mainCam;
    /// <summary>
    /// Captured in Awake, before any tween runs, so ZoomOutCoroutine can return the camera from
    /// size 5 to its scene size.
    /// </summary>
    private float origCamSize;
    public FaceControl patient;
    public GameObject xRayVision;
    public GameObject skull, hat, mask;
    public GameObject worm, wormHeadPivot, bruise;
    public Grass grass;
    public Tweezer tweezer;
    public Scissors scissors;
    public Swab swab;
    public TextMeshPro word;
    public DoctorTray tray;
    public Bandage bandage;
    public VowelsTray vowelsTray;
    /// <summary>
    /// Used as the duration for both zooming in and zooming out.
    /// </summary>
    public float zoomInTime = 2;
    public float timeBeforeZoomIn = 2;
    public float timeBeforeZoomOut = 2;
    /// <summary>
    /// Seconds after a word has fully slid in before the expected rod starts wobbling, unless a
    /// match or FillWord cancels the timer first.
    /// </summary>
    public float delayBeforeHints = 5;
    /// <summary>
    /// Hints fire only when the count equals this value exactly. With 3, the third wrong rod
    /// triggers them and the fourth does not.
    /// </summary>
    public int nbMistakesBeforeHints = 3;
    public Transform hatTargetOut;
    public Transform hatTargetIn;
    public Transform trayTargetOut;
    public Transform trayTargetIn;
    public Transform wordTargetOut;
    public Transform wordTargetIn;
    public Transform tweezerTarget;
    public Transform tweezerTargetHalfOut, tweezerTargetOut;
    public Transform scissorsTarget;
    public Transform scissorsTargetOut;
    public Transform swabTarget;
    public Transform swabTargetOut;
    public Transform bandageTarget;
    public EventBasedCollider touchSkull;
    public AudioClip sndStretch, sndStretchPop, sndWrongAnswer, sndPunch;
    /// <summary>
    /// Reset to 0 by every WaitFor, so mistakes are counted per word.
    /// </summary>
    private int nbMistakes;
    /// <summary>
    /// Replaced wholesale by each WaitFor. Only entry 0 is used for hints, so the first entry added
    /// is the one that gets hinted.
    /// </summary>
    private List<WaitingAction> waitingActions = new List<WaitingAction>();

    public delegate IEnumerator ToyAction();

    /// <summary>
    /// Pairs a rod number with the coroutine to start when that rod is detected.
    /// </summary>
    private class WaitingAction
    {
        public int waitingForToy;

        public ToyAction waitingForAction;

        public WaitingAction(int toy, ToyAction action)
        {
            waitingForToy = toy;
            waitingForAction = action;
        }
    }

    private void Awake()
    {
        mainCam = Camera.main;
        origCamSize = mainCam.orthographicSize;
    }

    private void Start()
    {
        Handheld.StopActivityIndicator();
        worm.GetComponent<FaceControl>().SetFace(FaceControl.Face.Neutral, false);
        patient.SetFace(FaceControl.Face.Sad, true);
        skull.SetActive(true);
        // The skull is active but fully transparent, so ZoomInCoroutine can fade it in.
        GettableComponent<AlphaTweenable>.Get(skull).UpdateAlpha(0f);
        GettableComponent<AlphaTweenable>.Get(mask).UpdateAlpha(0f);
        // The tray and the word start at their off-screen targets so that WaitFor can slide them
        // in.
        tray.transform.position = trayTargetOut.position;
        tray.closeVowelsTray();
        word.transform.position = wordTargetOut.position;
        // Zoom-in has two triggers, a skull touch or a timer. ZoomIn cancels both, so whichever
        // comes first wins and the other does nothing.
        touchSkull.onMouseDown += ZoomIn;
        Invoke("ZoomIn", timeBeforeZoomIn);
    }

    private void ZoomIn()
    {
        // Unhooking and cancelling here keeps a late touch or a late timer from starting a second
        // zoom coroutine.
        CancelInvoke("ZoomIn");
        touchSkull.onMouseDown -= ZoomIn;
        StartCoroutine(ZoomInCoroutine());
    }

    private IEnumerator ZoomInCoroutine()
    {
        GettableComponent<SizeTweenable>.Get(mainCam.gameObject).TweenSize(5f, zoomInTime, 0f, iTween.EaseType.easeOutQuad);
        GettableComponent<PositionTweenable>.Get(mainCam.gameObject).TweenXYPosition(new Vector2(1.3f, 2.2f), zoomInTime, 0f, iTween.EaseType.easeOutQuad);
        // The x-ray overlay stops at 0.92 alpha rather than 1, so it stays slightly see-through.
        GettableComponent<AlphaTweenable>.Get(xRayVision).TweenAlpha(0.92f, zoomInTime, 0f, iTween.EaseType.easeOutQuad);
        GettableComponent<AlphaTweenable>.Get(skull).TweenAlpha(1f, zoomInTime, 0f, iTween.EaseType.easeOutQuad);
        // The mask fades over the second half of the zoom. With zoomInTime 2 it starts at 1 s and
        // is opaque at 2 s, when the camera arrives.
        GettableComponent<AlphaTweenable>.Get(mask).TweenAlpha(1f, zoomInTime * 0.5f, zoomInTime * 0.5f, iTween.EaseType.easeOutQuad);
        yield return new WaitForSeconds(zoomInTime);
        // WaitForSeconds(0) still yields, adding at least one more frame after the zoom wait.
        yield return new WaitForSeconds(0);
        GettableComponent<PositionTweenable>.Get(hat).TweenYPosition(hatTargetOut, 1f, 0f, iTween.EaseType.easeOutQuad);
        yield return new WaitForSeconds(1f);
        // The first word accepts two rods: rod 3 (i) continues to pinch, and rod 5 (u) takes the
        // punch detour, which comes back here.
        List<WaitingAction> actions = new List<WaitingAction>();
        actions.Add(new WaitingAction(3, FillPinch));
        actions.Add(new WaitingAction(5, FillPunch));
        // The <b> tags are TextMesh Pro rich text, so one letter shows in bold.
        StartCoroutine(WaitFor(actions, "p_n<b>c</b>h", InstrumentType.None));
    }

    private void ZoomOut()
    {
        // Mirrors ZoomIn: the first of the touch or the timer cancels the other.
        CancelInvoke("ZoomOut");
        touchSkull.onMouseDown -= ZoomOut;
        StartCoroutine(ZoomOutCoroutine());
    }

    private IEnumerator ZoomOutCoroutine()
    {
        patient.SetFace(FaceControl.Face.Neutral, false);
        // The hat drops back on with a bounce before the camera starts moving, because of the 1 s
        // wait.
        GettableComponent<PositionTweenable>.Get(hat).TweenYPosition(hatTargetIn, 1f, 0f, iTween.EaseType.easeOutBounce);
        yield return new WaitForSeconds(1f);
        GettableComponent<SizeTweenable>.Get(mainCam.gameObject).TweenSize(origCamSize, zoomInTime, 0f, iTween.EaseType.easeOutQuad);
        GettableComponent<PositionTweenable>.Get(mainCam.gameObject).TweenXYPosition(new Vector2(0f, 0f), zoomInTime, 0f, iTween.EaseType.easeOutQuad);
        GettableComponent<AlphaTweenable>.Get(xRayVision).TweenAlpha(0f, zoomInTime, 0f, iTween.EaseType.easeOutQuad);
        GettableComponent<AlphaTweenable>.Get(skull).TweenAlpha(0f, zoomInTime, 0f, iTween.EaseType.easeOutQuad);
        GettableComponent<AlphaTweenable>.Get(bandage.gameObject).TweenAlpha(0f, zoomInTime, 0f, iTween.EaseType.easeOutQuad);
        GettableComponent<AlphaTweenable>.Get(mask).TweenAlpha(0f, zoomInTime * 0.5f, zoomInTime * 0.5f, iTween.EaseType.easeOutQuad);
        // The bruise starts fading only after a full zoomInTime delay. With 2 it fades from 2 s to
        // 4 s, so it is still visible when the smile is set at about 3 s.
        GettableComponent<AlphaTweenable>.Get(bruise).TweenAlpha(0f, zoomInTime, zoomInTime, iTween.EaseType.easeOutQuad);
        yield return new WaitForSeconds(zoomInTime);
        yield return new WaitForSeconds(0);
        yield return new WaitForSeconds(1f);
        patient.SetFace(FaceControl.Face.Smile, false);
    }

    /// <summary>
    /// Only foundRods[0] is checked, so the list must not be empty. Extra rods in the same
    /// detection are ignored.
    /// </summary>
    private void HandleRodsDetected(List<BRILELORFoundRod> foundRods)
    {
        foreach (var waitingAction in waitingActions)
        {
            if (foundRods[0].rod.number == waitingAction.waitingForToy)
            {
                // Unsubscribing before the action starts means rods placed during the animation
                // are ignored until the next WaitFor subscribes again.
                BRILELORManager.instance.OnRodsDetected -= HandleRodsDetected;
                StartCoroutine(waitingAction.waitingForAction());
                return;
            }
        }
        // The loop returns on a match, so reaching this point means the rod matched no waiting
        // entry.
        AudioSourceTypeUtils.PlayOneShotControlled(AudioManager.instance.source, sndWrongAnswer);
        nbMistakes++;
        // Equality, not >=, so hints start once per word. The delayed Invoke in WaitFor can also
        // start them on its own.
        if (nbMistakes == nbMistakesBeforeHints)
        {
            GiveHints();
        }
    }

    /// <summary>
    /// Convenience overload for steps with a single accepted rod. It wraps the rod in a one-entry
    /// list and waits on the list version.
    /// </summary>
    private IEnumerator WaitFor(int toy, ToyAction action, string actionName, InstrumentType instrumentType)
    {
        List<WaitingAction> actions = new List<WaitingAction>();
        actions.Add(new WaitingAction(toy, action));
        yield return (StartCoroutine(WaitFor(actions, actionName, instrumentType)));
    }

    private IEnumerator WaitFor(List<WaitingAction> actions, string actionName, InstrumentType instrumentType)
    {
        // StopHints has to run before waitingActions is replaced. It reads entry 0 of the previous
        // list to stop that rod's wobble.
        nbMistakes = 0;
        StopHints();
        word.text = actionName;
        waitingActions = actions;
        // Subscribing before the tray and word animate in lets a rod placed during the roughly 1.6
        // s slide-in count straight away.
        BRILELORManager.instance.OnRodsDetected += HandleRodsDetected;
        // The hint timer counts from the end of the 1.6 s slide-in; started here, it is cancelled
        // by the StopHints of a match made during the slide-in.
        Invoke("GiveHints", 1.6f + delayBeforeHints);

        tray.ShowInstrument(instrumentType);
        tray.GetOrAddComponent<PositionTweenable>().TweenXPosition(trayTargetIn, 0.5f, 0f, iTween.EaseType.linear);
        yield return new WaitForSeconds(0.8f);
        word.GetOrAddComponent<PositionTweenable>().TweenYPosition(wordTargetIn, 1f, 0f, iTween.EaseType.easeOutBounce);
        yield return new WaitForSeconds(0.8f);
        tray.openVowelsTray(VowelsTrayPosition.Top);
    }

    /// <summary>
    /// Shared opening of every completed step: it cancels hints, shows the full word, closes the
    /// vowels tray and slides the tray out after a 0.6 s delay. waitingActions keeps the old
    /// entries until the next WaitFor replaces them.
    /// </summary>
    private IEnumerator FillWord(string actionName, InstrumentType instrumentType)
    {
        StopHints();
        word.text = actionName;
        tray.closeVowelsTray();
        yield return new WaitForSeconds(0.3f);
        // Runs 0.3 s in, the same moment the calling Fill coroutine starts moving its instrument.
        tray.UnlinkInstrument(instrumentType);
        tray.GetOrAddComponent<PositionTweenable>().TweenXPosition(trayTargetOut, 1f, 0.6f, iTween.EaseType.linear);
    }

    private IEnumerator MoveOutWord()
    {
        // The 0.6 s delay lets the completed word stay readable briefly before it slides off.
        word.GetOrAddComponent<PositionTweenable>().TweenYPosition(wordTargetOut, 1f, 0.6f, iTween.EaseType.easeOutExpo);
        yield return null;
    }

    private void GiveHints()
    {
        // Wobbles only the first expected rod, even when several are accepted.
        vowelsTray.Wobble(waitingActions[0].waitingForToy, true);
    }

    private void StopHints()
    {
        CancelInvoke("GiveHints");
        // Guards the index read for when no word has been set up yet.
        if (waitingActions != null && waitingActions.Count > 0)
        {

            vowelsTray.Wobble(waitingActions[0].waitingForToy, false);
        }
    }

    /// <summary>
    /// Pinch sequence: the tweezer grabs the worm, stretches it to 1.6 times its height, then pops
    /// it loose and carries it off. After that the cut word is set up.
    /// </summary>
    private IEnumerator FillPinch()
    {
        StartCoroutine(FillWord("pinch", InstrumentType.Tweezer));
        yield return new WaitForSeconds(0.3f);
        tweezer.GetOrAddComponent<PositionTweenable>().TweenXYPosition(tweezerTarget, 1f, 0f, iTween.EaseType.easeOutExpo);
        tweezer.GetOrAddComponent<RotationTweenable>().TweenZRotation(50f, 1f, 0f, iTween.EaseType.easeOutExpo, false);
        worm.GetComponent<Wobbly>().Wobble(false, true, true);
        yield return new WaitForSeconds(1f);
        worm.GetComponent<FaceControl>().SetFace(FaceControl.Face.Sad, false);
        AudioSourceTypeUtils.PlayOneShotControlled(AudioManager.instance.source, sndStretch);
        tweezer.GetOrAddComponent<PositionTweenable>().TweenXYPosition(tweezerTargetHalfOut, 1f, 0f, iTween.EaseType.easeOutQuad);
        worm.GetOrAddComponent<ScaleTweenable>().TweenYScale(1.6f, 1f, 0f, iTween.EaseType.easeOutQuad);
        yield return new WaitForSeconds(1.2f);
        AudioSourceTypeUtils.PlayOneShotControlled(AudioManager.instance.source, sndStretchPop);
        // Parenting the worm to the tweezer makes it follow the tweezer's exit tween.
        worm.transform.parent = tweezer.transform;
        // 0.625 is 1/1.6, which cancels the 1.6 stretch on the worm so the head keeps its original
        // height.
        wormHeadPivot.GetOrAddComponent<ScaleTweenable>().TweenYScale(0.625f, 0.4f, 0f, iTween.EaseType.easeOutElastic);
        tweezer.GetOrAddComponent<PositionTweenable>().TweenXYPosition(tweezerTargetOut, 0.35f, 0f, iTween.EaseType.linear);
        StartCoroutine(MoveOutWord());
        yield return new WaitForSeconds(1f);
        StartCoroutine(WaitFor(5, FillCut, "c_t", InstrumentType.Scissors));
    }

    /// <summary>
    /// Punch is the wrong-word branch. It shakes the skull, plays the wrong-answer sound and offers
    /// the same two rods again.
    /// </summary>
    private IEnumerator FillPunch()
    {
        word.text = "punch";
        AudioSourceTypeUtils.PlayOneShotControlled(AudioManager.instance.source, sndPunch);
        iTween.PunchPosition(touchSkull.gameObject, iTween.Hash("x", 0.25f, "time", 0.5f));
        yield return new WaitForSeconds(0.5f);
        AudioSourceTypeUtils.PlayOneShotControlled(AudioManager.instance.source, sndWrongAnswer);
        List<WaitingAction> actions = new List<WaitingAction>();
        actions.Add(new WaitingAction(3, FillPinch));
        actions.Add(new WaitingAction(5, FillPunch));
        // This time the prompt has no bold letter.
        StartCoroutine(WaitFor(actions, "p_nch", InstrumentType.None));
    }

    /// <summary>
    /// Cut sequence: the scissors move in and animate cutting while Grass.GetCut hides the blades
    /// one by one. The next step starts only after every blade is hidden.
    /// </summary>
    private IEnumerator FillCut()
    {
        StartCoroutine(FillWord("cut", InstrumentType.Scissors));
        yield return new WaitForSeconds(0.3f);
        scissors.GetOrAddComponent<PositionTweenable>().TweenXYPosition(scissorsTarget, 1.2f, 0f, iTween.EaseType.easeOutExpo);
        scissors.GetOrAddComponent<RotationTweenable>().TweenZRotation(10f, 1.2f, 0f, iTween.EaseType.easeOutExpo, false);
        yield return new WaitForSeconds(1f);
        scissors.StartCutting(0.25f);
        yield return new WaitForSeconds(0.2f);
        // Waiting on the nested coroutine ties the cutting time to the number of blades, about
        // 0.55 s each.
        yield return (StartCoroutine(grass.GetCut()));
        scissors.StopCutting();
        scissors.GetOrAddComponent<PositionTweenable>().TweenXYPosition(scissorsTargetOut, 1f, 0f, iTween.EaseType.easeOutExpo);
        StartCoroutine(MoveOutWord());
        yield return new WaitForSeconds(1.1f);
        // Clear runs after the 1.1 s exit wait, once the scissors are off-screen.
        scissors.Clear();
        // Cleaning is spelled in two steps: rod 2 first, then rod 1.
        StartCoroutine(WaitFor(2, HalfFillClean, "cl__n", InstrumentType.CottonSwab));
    }

    /// <summary>
    /// First half of clean. The word is updated at once, then the next WaitFor accepts rod 1.
    /// </summary>
    private IEnumerator HalfFillClean()
    {
        word.text = "cle_n";
        StartCoroutine(WaitFor(1, FillClean, "cle_n", InstrumentType.CottonSwab));
        yield return null;
    }

    /// <summary>
    /// Clean sequence: the swab moves in, wanders for 2 s while getting dirty, stops, leaves and is
    /// reset. Then the two-step cover word starts.
    /// </summary>
    private IEnumerator FillClean()
    {
        StartCoroutine(FillWord("clean", InstrumentType.CottonSwab));
        yield return new WaitForSeconds(0.3f);
        swab.GetOrAddComponent<PositionTweenable>().TweenXYPosition(swabTarget, 1.5f, 0f, iTween.EaseType.easeOutExpo);
        swab.GetOrAddComponent<RotationTweenable>().TweenZRotation(27f, 1.5f, 0f, iTween.EaseType.easeOutExpo, false);
        yield return new WaitForSeconds(2f);
        swab.GetComponent<WanderAround>().Wobble(true, true, true);
        swab.GetDirty();
        yield return new WaitForSeconds(2f);
        swab.GetComponent<WanderAround>().Wobble(false, true, true);
        yield return new WaitForSeconds(0.3f);
        swab.GetOrAddComponent<PositionTweenable>().TweenXYPosition(swabTargetOut, 1f, 0f, iTween.EaseType.easeOutExpo);
        StartCoroutine(MoveOutWord());
        yield return new WaitForSeconds(1.1f);
        swab.Clear();
        StartCoroutine(WaitFor(4, HalfFillCover, "c_v_r", InstrumentType.BoneBandage));
    }

    /// <summary>
    /// First half of cover: rod 4 was accepted, and rod 2 completes the word.
    /// </summary>
    private IEnumerator HalfFillCover()
    {
        word.text = "cov_r";
        StartCoroutine(WaitFor(2, FillCover, "cov_r", InstrumentType.BoneBandage));
        yield return null;
    }

    /// <summary>
    /// Final step. No WaitFor follows, so rod detection stays unsubscribed. The word is hidden and
    /// zoom-out waits for a skull touch or timeBeforeZoomOut.
    /// </summary>
    private IEnumerator FillCover()
    {
        StartCoroutine(FillWord("cover", InstrumentType.BoneBandage));
        yield return new WaitForSeconds(0.3f);
        bandage.GetOrAddComponent<PositionTweenable>().TweenXYPosition(bandageTarget, 1.5f, 0f, iTween.EaseType.easeOutExpo);
        yield return new WaitForSeconds(1.6f);
        word.gameObject.SetActive(false);
        touchSkull.onMouseDown += ZoomOut;
        Invoke("ZoomOut", timeBeforeZoomOut);
    }
}
