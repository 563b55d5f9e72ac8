/*
 * Holds the grass blades as a list of objects and hides them, either all in sequence over time, by
 * index, or by nearness to a point. A lazily found singleton gives access from elsewhere, and
 * isFullyCut reports whether any blade is still active.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Grass : MonoBehaviour
{
    public List<GameObject> herbs;
    private int currentCutIndex;

    protected static Grass _instance;
    public static Grass instance
    {
        get
        {
            if (_instance == null)
            {
                // Searches the scene only while no instance is cached, and logs a warning when
                // none exists.
                _instance = FindObjectOfType(typeof(Grass)) as Grass;
                if (_instance == null)
                {
                    Debug.Log("Warning: there should always be an instance of Grass in the scene.");
                }
            }
            return _instance;
        }
    }

    /// <summary>
    /// Hides one blade every 0.55 s starting at the offset. The default -1 clamps to 0, so 10
    /// blades take 5.5 s. Callers that yield on it wait for the whole sequence.
    /// </summary>
    public IEnumerator GetCut(int paramOffset = -1)
    {
        int offset = Mathf.Max(0, paramOffset);
        for (int i = offset; i < herbs.Count; i++)
        {
            // Records the index of the blade most recently hidden.
            currentCutIndex = i;
            var blade = herbs[i];
            blade.SetActive(false);
            yield return new WaitForSeconds(0.55f);
        }
    }

    /// <summary>
    /// index must be within herbs. Hiding a blade that is already hidden has no further effect.
    /// </summary>
    public void Cut(int index)
    {
        Debug.Log("Grass.Cut(),index:" + index);
        GameObject blade = herbs[index];
        blade.SetActive(false);
    }

    /// <summary>
    /// Compares only x and y. Every blade closer than 0.7 units is hidden, so a blade at (1, 0) is
    /// cut by a point at (1.5, 0.2), which is 0.54 away.
    /// </summary>
    public void CutBladesCloseToPoint(Vector3 point)
    {
        for (int i = 0; i < herbs.Count; i++)
        {
            var bladePos = herbs[i].transform.position;
            if (Vector2.Distance(new Vector2(bladePos.x, herbs[i].transform.position.y), new Vector2(point.x, point.y)) < 0.7f)
            {
                Cut(i);
            }
        }
    }

    /// <summary>
    /// True only when no blade is active. An empty list also gives true.
    /// </summary>
    public bool isFullyCut
    {
        get
        {
            bool allCut = true;

            for (int i = 0; i < herbs.Count; i++)
            {
                if (herbs[i].active == true)
                {
                    allCut = false;
                }
            }
            return allCut;
        }
    }
}
