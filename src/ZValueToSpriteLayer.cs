/*
 * Editor commands that turn depth into draw order: children are sorted by world z, farthest
 * (largest z) first, and given consecutive indices so that nearer objects draw on top.
 */
using UnityEngine;
using System.Collections.Generic;

public class ZValueToSpriteLayer : MonoBehaviour {

	[ContextMenu("Organize layers")]
	void OrganizeLayers(){
		// Unlike SpriteContainerLayer's own lookups, this one skips inactive children.
		SpriteContainerLayer[] sprites = GetComponentsInChildren<SpriteContainerLayer>();

		List<SpriteContainerLayer> spritesList = new List<SpriteContainerLayer>(sprites);

		spritesList.Sort(
		(SpriteContainerLayer scl1, SpriteContainerLayer scl2) => scl2.transform.position.z.CompareTo(scl1.transform.position.z));

		for(int i=0; i<spritesList.Count; i++){
			spritesList[i].SetLayer(i);
		}
	}

	[ContextMenu("Organize order in layer")]
	void OrganizeOrderInLayer(){
    SpriteRenderer[] sprites = GetComponentsInChildren<SpriteRenderer>();

		List<SpriteRenderer> spritesList = new List<SpriteRenderer>(sprites);

		spritesList.Sort(
		(SpriteRenderer sprite1, SpriteRenderer sprite2) => sprite2.transform.position.z.CompareTo(sprite1.transform.position.z));

		for(int i=0; i<spritesList.Count; i++){
			// Example: z values 5, 2 and 0 receive orders 0, 1 and 2.
			spritesList[i].sortingOrder = i;
		}
	}
}
