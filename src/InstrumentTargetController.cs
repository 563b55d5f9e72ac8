/*
 * Keeps a list of instruments, with a helper that deactivates all of them and a lookup by
 * instrument type. It also runs in the editor.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode ()]

public class InstrumentTargetController : MonoBehaviour {

	InstrumentType previousInstrumentType;
	public InstrumentType chosenInstrumentType;

    public List<DoctorInstrument> instruments;

    void DisablleAllInstruments()
    {
        for (int i=0; i < instruments.Count; i++)
        {
            instruments[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The loop does not stop at the first hit, so with duplicate types the last match wins.
    /// Returns null when no entry has the type.
    /// </summary>
    public DoctorInstrument GetInstrumentByType(InstrumentType targetType)
    {
        DoctorInstrument instrument = null;
        
        for (int i = 0; i < instruments.Count; i++)
        {
            if (instruments[i].instrumentType == targetType)
            {
                instrument = instruments[i];
            }
        }

        return instrument;
    }

}
