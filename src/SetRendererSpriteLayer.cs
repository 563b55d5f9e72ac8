/*
 * Sets this object's renderer to a named sorting layer, at Start and whenever SetSortingLayer is
 * called later.
 */
using UnityEngine;

public class SetRendererSpriteLayer : MonoBehaviour {
    public string targetSortingLayerName = "patient_2";


	// Use this for initialization
	void Start () {
        SetSortingLayer(targetSortingLayerName);
    }

    public void SetSortingLayer(string paramTargetSortingLayerName) {
        targetSortingLayerName = paramTargetSortingLayerName;
        Renderer renderer = this.gameObject.GetComponent<Renderer>();
        // Without a renderer, only the stored name changes.
        if(renderer != null)
        {
            renderer.sortingLayerName = targetSortingLayerName;
        }
    }
	
	
}
