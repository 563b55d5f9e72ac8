/*
 * Watches for play pieces while the game runs without them. Three rod detections, each within 2 s
 * of the previous one, pause the game and show a mode choice. Choosing no rods resumes and keeps
 * watching. Choosing rods either reloads the level in rod mode or, while locked, hands both
 * choices to the unlock screen. In rod mode the object removes itself at start.
 */
using UnityEngine;
using System.Collections.Generic;

public class CheckRods : MonoBehaviour
{
    public BRILELORManager alternateBRILELORManager;
    public GameObject selectionScreen;
    public UnlockScreen unlockScreen;

    public GameObject modeRodButton, modeNoRodButton;

    public AudioClip buttonSnd;
    public int nbRodsToPlace = 3;

    private int index;

    void Start()
    {
        if (!BRILELORManager.instance.withRods)
        {
            selectionScreen.SetActive(false);
            alternateBRILELORManager.OnRodsDetected += IncreaseIndex;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    void IncreaseIndex(List<BRILELORFoundRod> foundRods)
    {
        // Each detection restarts the 2 s reset timer. Detections at 0, 1.5 and 3 s reach three,
        // but a gap over 2 s sets the count back to zero.
        CancelInvoke("ResetIndex");
        index++;
        Invoke("ResetIndex", 2f);

        if(index >= 3) 
        {
            ShowSelection();
        }
    }

    void ResetIndex()
    {
        index = 0;
    }

    private float savedTimeScale;

    void ShowSelection()
    {
        // Unsubscribing first keeps further detections from reopening the screen while it is
        // shown.
        alternateBRILELORManager.OnRodsDetected -= IncreaseIndex;

        savedTimeScale = Time.timeScale;
        // The old time scale is saved so either choice can restore it after the pause.
        Time.timeScale = 0f;
        selectionScreen.SetActive(true);

        EventListener.Get(modeRodButton).onClick += ModeRod;
        EventListener.Get(modeNoRodButton).onClick += ModeNoRod;
    }

    void ModeRod()
    {
        if (UnlockScreen.gameUnlocked)
        {
            ChooseMode(true);
            // The level is reloaded so it restarts in rod mode.
            Application.LoadLevel(Application.loadedLevel);
            Time.timeScale = savedTimeScale;
        }
        else
        {
            selectionScreen.SetActive(false);
            // The unlock screen gets both handlers back as its success and cancel paths.
            unlockScreen.GoToScreen(ModeRod, ModeNoRod);
        }
    }

    void ModeNoRod()
    {
        index = 0;
        ChooseMode(false);
        Time.timeScale = savedTimeScale;
        selectionScreen.SetActive(false);
        // Watching resumes from a count of zero.
        alternateBRILELORManager.OnRodsDetected += IncreaseIndex;
    }

    void ChooseMode(bool rodMode)
    {
        // Removing the button handlers keeps a later ShowSelection from subscribing them twice.
        EventListener.Get(modeRodButton).onClick -= ModeRod;
        EventListener.Get(modeNoRodButton).onClick -= ModeNoRod;

        GetComponent<AudioSource>().PlayOneShotControlled(buttonSnd);

        BRILELORManager.instance.withRods = rodMode;
    }
}
