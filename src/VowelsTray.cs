/*
 * Controls which vowel letters are visible on the tray and how their finger-mode buttons look.
 * Start records each letter's local position so ShowAllLetters can restore letters that
 * single-letter mode moved to the center slot. Tray letters are hidden by deactivating them, while
 * buttons are only dimmed to half alpha, and the one needed letter wobbles. Indices into the lists
 * are 0-based, while Wobble and FingerModeButtonWobble take 1-based toy ids. Most methods skip
 * TongueBoy patients, who instead see all letters minus those already used.
 */
using UnityEngine;
using System.Collections.Generic;

public class VowelsTray : MonoBehaviour
{
    public List<Wobbly> vowels;
    /// <summary>
    /// Filled in Start and parallel by index to vowels.
    /// </summary>
    public List<Vector3> lettersOrgPos;
    public Transform vowelsTrayCenterTargetPositionForSingleLetter;
    public FingerModeButtonsController fingerModeButtonsController;

    void Start()
    {
        lettersOrgPos = new List<Vector3>();
        for (int i = 0; i < vowels.Count; i++)
        {
            lettersOrgPos.Add(vowels[i].transform.localPosition);
        }
    }

    /// <summary>
    /// Takes a 1-based toy id. It first resets every button to full alpha with no wobble, then,
    /// when enabling, dims all buttons and relights only that toy's. Example: toy 3 leaves index 2
    /// lit and wobbling and the other four at 0.5 alpha.
    /// </summary>
    public void Wobble(int toy, bool enable)
    {
        vowels[toy - 1].Wobble(enable, true, true);

        FingerModeButtonsShowAllLetters();
        if (enable)
        {
            List<int> neededToyIndexes = new List<int>() { toy - 1};
            FingerModeButtonsShowNoLetters();
            FingerModeButtonsOnlyShowNeededLetter(neededToyIndexes);
        }

        FingerModeButtonWobble(toy, enable);
    }

    /// <summary>
    /// Takes a 1-based toy id into the controller's letters list.
    /// </summary>
    private void FingerModeButtonWobble(int toy, bool enable)
    {
        fingerModeButtonsController.letters[toy - 1].Wobble(enable, true, true);
    }

    /// <summary>
    /// The tray changes only if the PlayerPrefs key built from examination name, step index and
    /// word exists: non-TongueBoy patients then see all letters with rods or none without.
    /// TongueBoy patients always see all letters except the used ones.
    /// </summary>
    public void ToggleLettersOnTrayAsNeeded(string targetWord, List<ToyLetter> targetToyNrs)
    {
        bool wordHasAlreadyBeenPlayed = PlayerPrefs.HasKey("examination_" + ExaminationController.instance.displayName + "_stepIndex_" + ExaminationController.instance.currentExaminationStepIndex + "_word_" + targetWord + "_playCount");

        Debug.Log("ToggleLettersOnTrayAsNeeded: VowelsTray:wordHasAlreadyBeenPlayed:" + wordHasAlreadyBeenPlayed + ",word_" 
            + targetWord
            + "playCount: " + PlayerPrefs.GetInt("word_" + targetWord + "_playCount"));

        if (ExaminationController.instance.patientType != PatientType.TongueBoy)
        {

            if (wordHasAlreadyBeenPlayed)
            {
                if (BRILELORManager.instance.withRods)
                {
                    ShowAllLetters();
                }
                else //we dont show any
                {
                    ShowNoLetters();
                }
            }
        }
        else //TBOY
        {
            ShowAllLetters();
            DisableTheseLetters(ExaminationController.instance.usedLetters);
        }
    }

    public void ShowAllLetters()
    {
        // Any mistake so far leaves the tray as it is.
        if (ExaminationController.instance.nbMistakes > 0)
        {
            return;
        }

        for (int i = 0; i < vowels.Count; i++)
        {
            vowels[i].gameObject.SetActive(true);
            vowels[i].transform.localPosition = lettersOrgPos[i];
        }

        FingerModeButtonsShowAllLetters();
    }
    private void FingerModeButtonsShowAllLetters()
    {
        // Covers every button text mesh, setting alpha to 1 and stopping its wobble while keeping
        // its color.
        for (int i=0;i < fingerModeButtonsController.lettersTextMeshes.Length; i++)
        {
            TMPro.TextMeshPro textMesh = fingerModeButtonsController.lettersTextMeshes[i];
            textMesh.color = new Color(textMesh.color.r, textMesh.color.g, textMesh.color.b, 1.0f);
            FingerModeButtonWobble(i + 1, false);
        }
    }

    public void ShowNoLetters()
    {
        if (ExaminationController.instance.patientType != PatientType.TongueBoy)
        {
            for (int i = 0; i < vowels.Count; i++)
            {
                vowels[i].gameObject.SetActive(false);
            }
            FingerModeButtonsShowNoLetters();
        }
    }
    private void FingerModeButtonsShowNoLetters()
    {
        // Loops over vowels.Count, so lettersTextMeshes needs at least that many entries.
        if (ExaminationController.instance.patientType != PatientType.TongueBoy)
        {
            for (int i = 0; i < vowels.Count; i++)
            {
                TMPro.TextMeshPro textMesh = fingerModeButtonsController.lettersTextMeshes[i];
                textMesh.color = new Color(textMesh.color.r, textMesh.color.g, textMesh.color.b, 0.5f);
            }
        }
    }

    /// <summary>
    /// Treats each entry as a 0-based tray index: a match is hidden, moved to the center slot and
    /// has its button dimmed.
    /// </summary>
    void DisableTheseLetters(List<int> targetToyNrs)
    {
        for (int i = 0; i < targetToyNrs.Count; i++)
        {
            for (int j = 0; j < vowels.Count; j++)
            {
                if (j == targetToyNrs[i]) //it is a used letter, we disable it
                {
                    vowels[j].gameObject.SetActive(false);
                    vowels[j].transform.localPosition = vowelsTrayCenterTargetPositionForSingleLetter.localPosition;
                    TMPro.TextMeshPro textMesh = fingerModeButtonsController.lettersTextMeshes[j];
                    textMesh.color = new Color(textMesh.color.r, textMesh.color.g, textMesh.color.b,0.5f);
                }
            }
        }
    }

    public void OnlyShowNeededLetter(List<ToyLetter> targetToyNrs, int offset = 0)
    {
        Debug.Log("VowelsTray.OnlyShowNeededLetter(),targetToyNrs:" + targetToyNrs + ",offset:" + offset);

        if (ExaminationController.instance.patientType != PatientType.TongueBoy)
        { 
            // Example: with 3 entries and an offset of 5, the offset becomes 2, the last entry.
            offset = Mathf.Min(offset, targetToyNrs.Count - 1);//if the word has only length of 5 (0,1,2,3,4), but there is an offset of 5, we would throw an error. We mitigate this error.

            List <int> toyNrList = new List<int>();
            for (int i = 0; i < targetToyNrs.Count; i++)
            {
                toyNrList.Add((int)targetToyNrs[i]);
            }

            for (int i = 0; i < vowels.Count; i++)
            {
                // Compares the entry cast to int with the 0-based tray index.
                if (i == (int)targetToyNrs[offset]) //its the active letter, we show it
                {
                    vowels[i].gameObject.SetActive(true);
                    vowels[i].transform.localPosition = vowelsTrayCenterTargetPositionForSingleLetter.localPosition;
                }
                else //it is not an active letter, disable it
                {
                    vowels[i].gameObject.SetActive(false);
                }
            }

            FingerModeButtonsOnlyShowNeededLetter(toyNrList, offset);
        }

    }

    /// <summary>
    /// Same selection as OnlyShowNeededLetter, applied to buttons: the target is lit and wobbles,
    /// while the others are dimmed and still.
    /// </summary>
    private void FingerModeButtonsOnlyShowNeededLetter(List<int> targetToyNrs, int offset = 0)
    {
        Debug.Log("FingerModeButtonsOnlyShowNeededLetter(),offset:" + offset);

        if (ExaminationController.instance.patientType != PatientType.TongueBoy)
        {
            offset = Mathf.Min(offset, targetToyNrs.Count - 1);//if the word has only length of 5 (0,1,2,3,4), but there is an offset of 5, we would throw an error. We mitigate this error.

            for (int i = 0; i < vowels.Count; i++)
            {
                if (i == targetToyNrs[offset]) //its the active letter, we show it
                {
                    TMPro.TextMeshPro textMesh = fingerModeButtonsController.lettersTextMeshes[i];
                    textMesh.color = new Color(textMesh.color.r, textMesh.color.g, textMesh.color.b, 1f);
                    FingerModeButtonWobble(i+1, true);
                }
                else //it is not an active letter, disable it
                {
                    TMPro.TextMeshPro textMesh = fingerModeButtonsController.lettersTextMeshes[i];
                    textMesh.color = new Color(textMesh.color.r, textMesh.color.g, textMesh.color.b, 0.5f);
                    FingerModeButtonWobble(i + 1, false);
                }
            }

            
        }
    }
}
