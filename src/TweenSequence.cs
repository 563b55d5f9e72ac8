/*
 * Plays a timed list of steps, each enabling and disabling objects, sending start and finish
 * messages and running iTween moves, rotations and scales. Awake lays every step and tween out on
 * one timeline from the step lengths; Play then starts one coroutine per action, which waits for
 * its absolute time. PlayFromIndex restarts the timeline from a chosen step, and Interrupt cancels
 * pending actions.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class TweenSequence : MonoBehaviour 
{
	[Serializable]
	public class StepInfo
	{
		public string name;
		[NonSerialized]
		public float startTime;
		[NonSerialized]
		public float finishTime;
		public string startEvent;
		public string finishedEvent;
		public GameObject eventTarget;
		
		/// <summary>
		/// When true, the step also lasts as long as its longest tween, start delay included,
		/// before timeToNextStep is added.
		/// </summary>
		public bool useAutomaticTimeToNextStep = true;
		public float timeToNextStep = 1;
		
		public List<TweenInfo> tweens;
		public List<GameObject> objectsToEnable;
		public List<GameObject> objectsToDisable;

		public Interruption interruption;
	}

	[Serializable]
	public class TweenInfo
	{
		/// <summary>
		/// Counted from the start of the step, not of the sequence.
		/// </summary>
		public float startDelay;
		
		[NonSerialized]
		public float startTime;
		
		public float time = 1;
		
		public iTween.EaseType easeType;
		public GameObject objectToMove;
		public Transform target;
		
		public bool isLocal;

		public bool usePosition;
		public Vector3 position; 
		
		public bool useRotation;
		public Vector3 rotation;
		
		public bool useScale;
		public Vector3 scale = Vector3.one;
	}
	
	[Serializable]
	public class Interruption
	{
		public bool canInterrupt;
	}

	public bool playOnStart;
	
	public List<StepInfo> steps;
	
	/// <summary>
	/// Keeps Play from running twice; only Interrupt clears it.
	/// </summary>
	bool hasPlayed = false;
	
	[NonSerialized]
	public float lengthOfEntireAnimation;
	
	/// <summary>
	/// Timings are computed in Awake so they exist before Start or any other script calls Play.
	/// </summary>
	void Awake()
	{
		InitializeAnimation();
	}
	
	void Start () 
	{
		if (playOnStart)
			Play();
	}
	
	void InitializeAnimation()
	{
		float currentTime = 0;
		
		foreach (StepInfo step in steps)
		{
			step.startTime = currentTime;

			foreach (TweenInfo tween in step.tweens)
			{
				tween.startTime = currentTime + tween.startDelay;
			}
			
			// With tweens of delay 0, time 1 and delay 0.5, time 2, the longest ends at 2.5;
			// adding timeToNextStep 1 makes the step finish 3.5 s after it starts, which is where
			// the next step begins.
			if(step.useAutomaticTimeToNextStep)
			{
				float greatestTime = 0;
				foreach (TweenInfo tween in step.tweens)
				{
					if (tween.startDelay + tween.time > greatestTime)
					{
						greatestTime = tween.startDelay + tween.time;
					}
				}
				currentTime += greatestTime;
			}
			
			currentTime += step.timeToNextStep;
			
			step.finishTime = currentTime;
		}
		
		lengthOfEntireAnimation = currentTime;
	}

	public void Play()
	{
		if (hasPlayed)
			return;
			
		hasPlayed = true;
		
		// Every coroutine starts now and waits its own absolute time, so all steps run on one
		// clock.
		foreach (StepInfo step in steps)
		{
			StartCoroutine(SwitchOutObjects(step));
			StartCoroutine(SendEvent(step.startEvent, step.eventTarget, step.startTime));
			StartCoroutine(SendEvent(step.finishedEvent, step.eventTarget, step.finishTime));
			
			foreach (TweenInfo tween in step.tweens)
			{
				StartCoroutine(ApplyTween(tween));
			}
		}
	}
	
	public void PlayFromIndex(int offsetIndex)
	{
		// iTween.Stop with no arguments halts every running iTween in the scene, not just this
		// sequence's.
		StopAllCoroutines();
		iTween.Stop();
		
	
		// The times count from the start of the sequence, so the chosen step's start time is
		// taken off every wait and that step begins at once.
		float offsetTime = offsetIndex < steps.Count ? steps[offsetIndex].startTime : 0;
		// PlayFromIndex neither checks nor sets hasPlayed, and an index past the last step starts
		// nothing.
		for(int i = offsetIndex; i < steps.Count; i ++)
		{
			StepInfo step = steps[i];

	
			StartCoroutine(SwitchOutObjects(step, offsetTime));
			StartCoroutine(SendEvent(step.startEvent, step.eventTarget, step.startTime - offsetTime));
			StartCoroutine(SendEvent(step.finishedEvent, step.eventTarget, step.finishTime - offsetTime));
			
			foreach (TweenInfo tween in step.tweens)
			{
				StartCoroutine(ApplyTween(tween, offsetTime));
			}
		}

	}
	
	IEnumerator SwitchOutObjects(StepInfo theStep, float theOffsetTime = 0)
	{
		yield return new WaitForSeconds(theStep.startTime - theOffsetTime);
			
		foreach (GameObject go in theStep.objectsToEnable)
		{
			go.SetActive(true);
		}
		
		foreach (GameObject go in theStep.objectsToDisable)
		{
			go.SetActive(false);
		}
	}
	
	IEnumerator SendEvent(string theEventName, GameObject theEventTarget, float theTime)
	{
		yield return new WaitForSeconds(theTime);
		
		// Empty event names are skipped, a missing target falls back to this object, and a target
		// with no receiver is ignored.
		if (!string.IsNullOrEmpty(theEventName))
		{
			if (theEventTarget == null)
				theEventTarget = gameObject;
				
			theEventTarget.SendMessage(theEventName, SendMessageOptions.DontRequireReceiver);
		}
	}
	
	IEnumerator ApplyTween(TweenInfo theTween, float theOffsetTime = 0)
	{
		yield return new WaitForSeconds(theTween.startTime - theOffsetTime);
		
		if (theTween.usePosition)
		{
			// Without a target the stored position is used and isLocal applies; with a target the
			// object moves to that transform instead.
			if (theTween.target == null)
			{
				iTween.MoveTo(theTween.objectToMove,iTween.Hash("position",theTween.position, "islocal", theTween.isLocal, "time", theTween.time, "easetype", theTween.easeType));
			}
			else
			{
				iTween.MoveTo(theTween.objectToMove,iTween.Hash("position",theTween.target, "time", theTween.time, "easetype", theTween.easeType));
			}
		}
		
		if (theTween.useRotation)
		{
			if (theTween.target == null)
			{
				iTween.RotateTo(theTween.objectToMove,iTween.Hash("rotation",theTween.rotation, "islocal", theTween.isLocal,"time", theTween.time, "easetype", theTween.easeType));
			}
			else
			{
				iTween.RotateTo(theTween.objectToMove,iTween.Hash("rotation",theTween.target, "time", theTween.time, "easetype", theTween.easeType));
			}
		}
		
		if (theTween.useScale)
		{
			if (theTween.target == null)
			{
				iTween.ScaleTo(theTween.objectToMove,iTween.Hash("scale",theTween.scale, "islocal", theTween.isLocal, "time", theTween.time, "easeType", theTween.easeType));
			}
			else
			{
				iTween.ScaleTo(theTween.objectToMove,iTween.Hash("scale",theTween.target, "islocal", theTween.isLocal, "time", theTween.time, "easeType", theTween.easeType));
			}
		}
	}
	
	public void Interrupt()
	{
		// Pending waits are cancelled, but iTweens already started keep running; clearing
		// hasPlayed lets Play start over.
		StopAllCoroutines();
		hasPlayed = false;
	}
}
