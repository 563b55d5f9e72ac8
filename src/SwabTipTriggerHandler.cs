/*
 * Passes one swab tip's contact with the dirt object, matched by name, into Swab.GetATadDirty on
 * each physics step. It does so only once the user has started this step and the handler is
 * enabled.
 */
using UnityEngine;

public class SwabTipTriggerHandler : MonoBehaviour
{
	public Swab	swab;
	public SpriteRenderer myTargetTipDirt;

	void OnTriggerStay2D(Collider2D other)
	{
		Debug.Log("coll.gameObject.name:" + other.gameObject.name);
		if(ExaminationController.instance.currentExaminationStep.userHasStartedInteractionThisStep && enabled && other.gameObject.name == "_0007_dirt_to_clean")
		{
			swab.GetATadDirty(myTargetTipDirt);
		}
		
	}
}
