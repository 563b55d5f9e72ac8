/*
 * Controls the finger-mode letter buttons through a single scene instance. Show turns on the panel
 * and every letter. Hide turns the letters off again but leaves the panel active.
 * SetButtonCollidersEnabled switches the button colliders on or off separately from visibility.
 */
using UnityEngine;
using System.Collections.Generic;

public class FingerModeButtonsController : MonoBehaviour
{
    public  GameObject              panel;
    public  List<Wobbly>            letters;
    public  TMPro.TextMeshPro[]     lettersTextMeshes;
    public  Collider2D[]            buttonColliders;

    protected static FingerModeButtonsController   _instance;

    /// <summary>
    /// Found and cached on first access. It logs a warning and returns null if the scene has none.
    /// </summary>
    public static FingerModeButtonsController instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(FingerModeButtonsController)) as FingerModeButtonsController;
                if (_instance == null)
                {
                    Debug.Log("Warning: there should always be an instance of FingerModeButtonsController in the scene.");
                }
            }
            return _instance;
        }
    }

    void Start()
    {
    }

    public void Show()
    {
        panel.SetActive(true);

        for (int i = 0; i < letters.Count; i++)
        {
            letters[i].gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Only the letters are hidden here; the panel that Show activated stays active.
    /// </summary>
    public void Hide()
    {
        for (int i = 0; i < letters.Count; i++)
        {
            letters[i].gameObject.SetActive(false);
        }
    }
		/// <summary>
		/// Visibility does not change; this only turns each collider in buttonColliders on or off,
		/// and that array is separate from the letters list.
		/// </summary>
		public void SetButtonCollidersEnabled(bool shouldBe)
		{
			for (int i = 0; i < buttonColliders.Length; i++)
			{
				buttonColliders[i].enabled = shouldBe;
			}

		}
}
