/*
 * Opens the hammer when its collider touches TromBONE_OL_01 after the step's interaction has
 * started.
 */
using UnityEngine;

public class HammerColliderHandler : MonoBehaviour {
	public Hammer hammer;

	void OnTriggerEnter2D(Collider2D other){

		if(ExaminationController.instance.currentExaminationStep.userHasStartedInteractionThisStep){
			Debug.Log("coll.gameObject.name:" + other.gameObject.name);
			
			if(other.gameObject.name == "TromBONE_OL_01"){
				hammer.Open();
			}
		}
		
	}
}
