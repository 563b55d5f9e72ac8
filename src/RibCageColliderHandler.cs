/*
 * Once the forceps holds its piece, contact with floatingRibConnectionAreaToRibCage starts
 * Forceps.CompleteAction, run on the forceps so the coroutine belongs to that object.
 */
using UnityEngine;

public class RibCageColliderHandler : MonoBehaviour {
    public Forceps forceps;

	void OnTriggerEnter2D(Collider2D other){
		Debug.Log("coll.gameObject.name:" + other.gameObject.name);
		if(ExaminationController.instance.currentExaminationStep.userHasStartedInteractionThisStep && forceps.alreadyAttachedTarget && enabled){
			if(other.gameObject.name == "floatingRibConnectionAreaToRibCage"){
				forceps.StartCoroutine(forceps.CompleteAction());
			}
		}
	}
}
