/**
 * Handles instanceing the parent gate and waits for it to complete and 
 * then sends some kind of notification of success or failure.
 * 
 */
using UnityEngine;

namespace Rentaza {
    public class ParentGateController : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake, so the last controller to wake owns the static reference.
        /// </summary>
        public static ParentGateController instance;

        public GameObject parentGatePrefab;

        public delegate void ParentGateCallback(bool wasSuccessful);
        
        /// <summary>
        /// Prevents stacked gates: while ShowingGate, further ShowParentGate calls are ignored and
        /// their callbacks dropped.
        /// </summary>
        private State state = State.NotShowingGate;
        
        public enum State
        {
            NotShowingGate,
            ShowingGate
        }

        private ParentGateCallback callback;

        private void Awake()
        {
            instance = this;
        }

        private void Start()
        {
        }
        
        public void ShowParentGate(ParentGateCallback theCallback)
        {
            if (state == State.NotShowingGate)
            {
                state = State.ShowingGate;

                callback = theCallback;

                // The prefab is instanced as a child, and its ParentGateView is given this
                // controller so it can report back and reset the state.
                GameObject go = NGUITools.AddChild(gameObject, parentGatePrefab);
                ParentGateView parentGateView = go.GetComponent<ParentGateView>();
                parentGateView.controller = this;
            }
        }

        /// <summary>
        /// State is reset before the callback runs, so the callback may open a new gate.
        /// </summary>
        public void GateExitedSuccessfully()
        {
            state = State.NotShowingGate;
            if (callback != null)
            {
                callback(true);
            }
        }

        public void GateExitedWithFailure()
        {
            state = State.NotShowingGate;
            if (callback != null)
            {
                callback(false);
            }
        }

        /// <summary>
        /// Cancel reports false just as failure does, so callers cannot tell the two apart.
        /// </summary>
        public void GateExitedWithCancel()
        {
            state = State.NotShowingGate;
            if (callback != null)
            {
                callback(false);
            }
        }
    }
}
