/*
 * Reparents the rotten tooth onto the tool and moves its sprite to the DoctorTray layer.
 */
using UnityEngine;

public class ToothExtractionEvents : MonoBehaviour 
{
	public GameObject rottenTooth;
	public GameObject tool;
	public SpriteRenderer toothRenderer;
	
	public void AttachToothToTool()
	{
		rottenTooth.transform.parent = tool.transform;
		toothRenderer.sortingLayerName = "DoctorTray";
	}
}
