/*
 * Makes a disc's two child glow sprites pulse. Start finds the sprites named "Center Glow" and
 * "Tentacles Glow", and Update counts elapsed time. At each interval ChangeState flips between
 * normal and glowing, tweening the sprite colours with iTween over 1.5 seconds.
 */
using UnityEngine;

public class GlowingDisc : MonoBehaviour
{
	private enum GLOW_STATE
	{
		NORMAL,
		GLOWING
	}
	private enum DISC_PARTS
	{
		CENTERGLOW,
		TENTAGLOW,
		COUNT
	}
	
	private GLOW_STATE eGlowState;
	private SpriteRenderer[] srDiscParts;
	private Color cNormal, cGlowCenter, cGlowTenta;
	private float fToggleInterval;
	private float fCounter;
	
	void Start()
	{
		// COUNT sizes the array to the number of parts; a part whose name is not found stays null.
		srDiscParts = new SpriteRenderer[(int)DISC_PARTS.COUNT];
		foreach(SpriteRenderer sr in GetComponentsInChildren<SpriteRenderer>())
		{
			if(sr.transform.name == "Center Glow")
				srDiscParts[(int)DISC_PARTS.CENTERGLOW] = sr;
			else if(sr.transform.name == "Tentacles Glow")
				srDiscParts[(int)DISC_PARTS.TENTAGLOW] = sr;
		}
		cNormal = new Color(1,1,1,0);
		cGlowCenter = new Color(1,1,1,1);
		cGlowTenta = new Color(1,1,1,2);
		
		// Random.Range with int arguments excludes its upper bound, so the interval is 2 or 3
		// whole seconds, chosen once per disc.
		fToggleInterval = Random.Range(2,4);
	}
	
	void Update()
	{
		fCounter += Time.deltaTime;
		if(fCounter >= fToggleInterval)
		{
			fCounter = 0;
			// eGlowState==0 tests for NORMAL, the first enum value, so each toggle switches to the
			// other state.
			ChangeState((eGlowState==0)?GLOW_STATE.GLOWING:GLOW_STATE.NORMAL);
		}
	}
	
	void ChangeState(GLOW_STATE eState)
	{
		eGlowState = eState;
		switch(eState)
		{
		case GLOW_STATE.NORMAL:
			foreach(SpriteRenderer sr in srDiscParts)
				iTween.ColorTo(sr.gameObject, iTween.Hash("color", cNormal, "time", 1.5f, "easetype", iTween.EaseType.easeInCubic));
			break;
		case GLOW_STATE.GLOWING:		
			iTween.ColorTo(srDiscParts[(int)DISC_PARTS.CENTERGLOW].gameObject, iTween.Hash("color", cGlowCenter, "time", 1.5f, "easetype", iTween.EaseType.easeInCubic));
			iTween.ColorTo(srDiscParts[(int)DISC_PARTS.TENTAGLOW].gameObject, iTween.Hash("color", cGlowTenta, "time", 1.5f, "easetype", iTween.EaseType.easeInCubic));
			break;
		}
	}
}
