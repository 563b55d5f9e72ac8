/*
 * Cuts the hose when the scalpel's collider touches hoseBottom after the step's interaction has
 * started.
 */
using UnityEngine;

public class ScalpelColliderHandler : MonoBehaviour {
	public Scalpel scalpel;

	void OnTriggerEnter2D(Collider2D other){

		if(ExaminationController.instance.currentExaminationStep.userHasStartedInteractionThisStep){
			Debug.Log("coll.gameObject.name:" + other.gameObject.name);
			
			if(other.gameObject.name == "hoseBottom"){
				scalpel.CutOff();
			}
		}
	}
}
