/*
 * Moves listed renderers, and every renderer under listed objects, onto one sorting layer. It does
 * this at Start and again on each SetSortingLayer call.
 */
using UnityEngine;
using System.Collections.Generic;

public class SetRenderersSpriteLayer : MonoBehaviour {
    public List<Renderer> renderers;
    public List<GameObject> gameObjects;
    public string targetSortingLayerName = "patient_2";

	// Use this for initialization
	void Start () {
        SetSortingLayer(targetSortingLayerName);
    }

    public void SetSortingLayer(string paramTargetSortingLayerName) {
        targetSortingLayerName = paramTargetSortingLayerName;

        // Both lists must be non-null; an entry that is null or destroyed throws here.
        for(int i = 0; i < renderers.Count; i++){
            renderers[i].sortingLayerName = targetSortingLayerName;
        }

        Renderer[] renders;
        for(int i = 0; i < gameObjects.Count;i++) {
            // Passing true also reaches inactive children, so objects switched on later already
            // sit on the new layer.
            renders = gameObjects[i].GetComponentsInChildren<Renderer>(true);
            foreach(Renderer render in renders) {
                render.sortingLayerName = targetSortingLayerName;
            }
        }
    }
	
	
}
