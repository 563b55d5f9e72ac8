/*
 * The base parent gate view. Subclasses call Success, Failure or Cancel, each of which reports to
 * the controller set at spawn and then destroys the gate object. OnMathEquationAction is static,
 * so its subscribers hear from every gate view that raises it.
 */
using UnityEngine;

namespace Rentaza {
    public class ParentGateView : MonoBehaviour
    {
        public ParentGateController controller;

        public enum MathEquationAction
        {
            Correct,
            Incorrect,
            Cancel
        }

        public delegate void OnMathEquationActionHandler(MathEquationAction action, string problem);
        public static OnMathEquationActionHandler OnMathEquationAction;

        protected void RaiseOnMathEquationAction(MathEquationAction action, string problem)
        {
            if (OnMathEquationAction != null)
            {
                OnMathEquationAction(action, problem);
            }
        }

        public virtual void Success()
        {
            controller.GateExitedSuccessfully();
            // The controller must already be assigned; it is notified before the object is
            // destroyed.
            Destroy(this.gameObject);
        }

        public virtual void Failure()
        {

            controller.GateExitedWithFailure();
            Destroy(this.gameObject);
        }

        public virtual void Cancel()
        {
            controller.GateExitedWithCancel();
            Destroy(this.gameObject);
        }
    }
}
