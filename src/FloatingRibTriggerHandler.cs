/*
 * While another 2D collider stays in this trigger, checks the forceps held by
 * ExaminationController. When the step has started, the forceps are attached and the tip collider
 * is the one touching, it stops the forceps' iTween motion and starts their CompleteAction once.
 */
using UnityEngine;

public class FloatingRibTriggerHandler : MonoBehaviour
{
    public Forceps forceps;
    private bool alreadyTriggered = false;

    /// <summary>
    /// Unity calls this on every physics step while the overlap lasts, so the alreadyTriggered flag
    /// is what limits the completion to once.
    /// </summary>
    void OnTriggerStay2D(Collider2D other)
    {
        Debug.Log("coll.gameObject.name:" + other.gameObject.name);

        Forceps forcepsInController = null;
        
        if (ExaminationController.instance.forceps != null)
        {
            forcepsInController = ExaminationController.instance.forceps;
        }

        if (forcepsInController == null)
        {
            return;
        }
        
        // The check matches the exact object name of the forceps tip collider. Renaming that
        // object in the scene stops this from ever firing.
        if (ExaminationController.instance.currentExaminationStep.userHasStartedInteractionThisStep 
            && forcepsInController.alreadyAttachedTarget 
            && this.enabled
            && other.gameObject.name == "tipColliderRibCageFloatingRibConnectionArea" 
            && !alreadyTriggered)
        {
            // The running tweens are stopped first so they do not fight the completion animation.
            iTween.Stop(forcepsInController.gameObject);
            forcepsInController.StartCoroutine(forcepsInController.CompleteAction(0f));
            alreadyTriggered = true;
        }
    }
}
