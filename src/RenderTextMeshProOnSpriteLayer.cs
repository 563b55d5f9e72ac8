/*
 * Puts a TextMesh Pro renderer on a named sorting layer so the text sorts among sprites. Start
 * applies the inspector name, and SetSortingLayer can switch the layer later.
 */
using UnityEngine;

public class RenderTextMeshProOnSpriteLayer : MonoBehaviour {
    public string targetSortingLayerName = "VowelsTray";

	// Use this for initialization
	void Start () {
        SetSortingLayer(targetSortingLayerName);
    }

    public void SetSortingLayer(string paramTargetSortingLayerName) {
        targetSortingLayerName = paramTargetSortingLayerName;
        // Needs a TextMeshPro component on this object, or the next line throws.
        TMPro.TextMeshPro textMeshPro = GetComponent<TMPro.TextMeshPro>();
        textMeshPro.GetComponent<Renderer>().sortingLayerName = targetSortingLayerName;
    }
	
	
}
