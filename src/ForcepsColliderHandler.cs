/*
 * Forwards trigger hits to Forceps.AttachTarget once the step's interaction has started, but only
 * for this scene's piece: OP_Floating_Rib in the rib scene or TromBONE_Slide_CRACKED in the
 * trombone scene.
 */
using UnityEngine;

public class ForcepsColliderHandler : MonoBehaviour {
    public Forceps forceps;

	void OnTriggerEnter2D(Collider2D other){
		Debug.Log("coll.gameObject.name:" + other.gameObject.name);
		if(ExaminationController.instance.currentExaminationStep.userHasStartedInteractionThisStep){
			if(ExaminationController.instance.displayName == "xrayBoyBrokenRibs" && other.gameObject.name == "OP_Floating_Rib" || ExaminationController.instance.displayName == "xrayBoyTrombone" && other.gameObject.name == "TromBONE_Slide_CRACKED"){
				if(enabled){
					forceps.AttachTarget();
				}
			}
		}
	}
}
