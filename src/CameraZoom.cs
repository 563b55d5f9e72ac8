/*
 * Zooms the camera between three orthographic sizes set in Start: 25, 12 and 7. SetOrthoMode turns
 * dragging back on for NORMAL. Any closer mode turns dragging off and moves the camera toward the
 * target. It then tweens the main camera's size over one second through DynamicUpdateOrthoSize.
 */
using UnityEngine;
using System.Collections;

public class CameraZoom : MonoBehaviour
{
	
	public enum ORTHO_MODE 
	{
		NORMAL,
		MEDIUM,
		CLOSE,
	}
	
	float[] arOrthoSizes;
	public ORTHO_MODE eOrthoMode;
	
	void Start ()
	{
		arOrthoSizes = new float[3];
		arOrthoSizes[(int)ORTHO_MODE.NORMAL] = 25;
		arOrthoSizes[(int)ORTHO_MODE.MEDIUM] = 12;
		arOrthoSizes[(int)ORTHO_MODE.CLOSE]  = 7;	
	}
	
	/// <summary>
	/// Because the body runs on the first MoveNext, this must be started with StartCoroutine; a
	/// plain call does nothing. It needs a CameraDragger on this object and Start to have filled
	/// the sizes.
	/// </summary>
	public IEnumerator SetOrthoMode ( ORTHO_MODE orthoMode, Vector3 v3Target )
	{
		float fOrthoSize = arOrthoSizes[(int)orthoMode];
		eOrthoMode = orthoMode;
        if (eOrthoMode == ORTHO_MODE.NORMAL)
        {
            this.GetComponent<CameraDragger>().enabled = true;
        }
        else
        {
            this.GetComponent<CameraDragger>().enabled = false;
			// Only x and y are tweened, so z is kept. In MEDIUM a target at (10, 5) moves the
			// camera to (10, 8) and the size to 12, while CLOSE goes to (10, 5) and size 7.
			iTween.MoveTo(this.gameObject, iTween.Hash ("x", v3Target.x, "y", (eOrthoMode == ORTHO_MODE.MEDIUM ? v3Target.y + 3 : v3Target.y), 
			                                            "time", 1.0f, "easetype", iTween.EaseType.easeInOutSine)); 
        }

        // The tween starts from the current size, so a new call mid-zoom continues smoothly. It
        // always drives Camera.main, whichever camera carries this component.
        iTween.ValueTo ( this.gameObject, iTween.Hash ("from", Camera.main.orthographicSize,
		                                               "to", fOrthoSize, 
		                                               "time", 1.0f, 
		                                               "easetype", iTween.EaseType.easeInOutSine,
		                                               "onupdate", "DynamicUpdateOrthoSize"));
		yield break;
	}
	
	public void DynamicUpdateOrthoSize (float fSize)
	{
		Camera.main.orthographicSize = fSize;
	}
}
