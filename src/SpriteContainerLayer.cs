/*
 * Applies a sorting layer and sorting order to every SpriteRenderer under this object, inactive
 * ones included. Layers are set by name or numeric id, either on Awake or from context menu
 * commands. The order commands move all children by one offset, so their relative order is kept.
 */
using UnityEngine;

public class SpriteContainerLayer : MonoBehaviour {

	public int sortingOrder;
	
	public string sortingLayerID;
	
	public bool setLayerOnAwake;
	
	void Awake(){
		if(setLayerOnAwake){
			SetLayer(sortingLayerID);
		}
	}
	
	[ContextMenu("Set layer name")]
	void SetLayerID(){
		SetLayer(sortingLayerID);
	}
	
	public void SetLayer(string layerID){
		SpriteRenderer[] sprites = GetComponentsInChildren<SpriteRenderer>(true);
		if(sprites.Length > 0){
			foreach(SpriteRenderer s in sprites){
				s.sortingLayerName = layerID;
			}
			// Stores the layer name that the first renderer reports after the assignment.
			sortingLayerID = sprites[0].sortingLayerName;
		}
	}
	
	public void SetLayer(int layerID){
		SpriteRenderer[] sprites = GetComponentsInChildren<SpriteRenderer>(true);
		foreach(SpriteRenderer s in sprites){
			s.sortingLayerID = layerID;
		}
	}
	
	[ContextMenu("Print layers IDs")]
	public void PrintLayers(){
		SpriteRenderer[] sprites = GetComponentsInChildren<SpriteRenderer>(true);
		foreach(SpriteRenderer s in sprites){
			print(s.name + " : " + s.sortingLayerID);
		}
	}
	
	/// <summary>
	/// Returns int.MaxValue when there are no sprite renderers, and MaxSortingOrder returns
	/// int.MinValue in that case.
	/// </summary>
	int MinSortingOrder() {
		int min = int.MaxValue;
		SpriteRenderer[] sprites = GetComponentsInChildren<SpriteRenderer>(true);
		foreach(SpriteRenderer s in sprites){
			min = Mathf.Min(s.sortingOrder , min);
		}
		return min;
	}
	
	int MaxSortingOrder() {
		int max = int.MinValue;
		SpriteRenderer[] sprites = GetComponentsInChildren<SpriteRenderer>(true);
		foreach(SpriteRenderer s in sprites){
			max = Mathf.Max(s.sortingOrder, max);
		}
		return max;
	}
	
	[ContextMenu("Set layer order as minimum")]
	void SetLayerOrderMin(){
		// Example: with a target of 10 and children ranging from 3 to 7, the shift is 7, giving 10
		// to 14.
		int dif = sortingOrder - MinSortingOrder();
		ShiftLayerOrder(dif);
	}

	[ContextMenu("Set layer order as maximum")]
	void SetLayerOrderMax(){
		// Example: with a target of 10 and children from 3 to 7, the shift is 3, so they become 6
		// to 10.
		int dif = sortingOrder - MaxSortingOrder();
		ShiftLayerOrder(dif);
	}
	
	public void ShiftLayerOrder(int dif){
		SpriteRenderer[] sprites = GetComponentsInChildren<SpriteRenderer>(true);
		foreach(SpriteRenderer s in sprites){
			s.sortingOrder += dif;
		}
	}
}
