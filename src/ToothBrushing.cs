/*
 * Moves a toothbrush back and forth and spawns foam bubbles at its tip. While emitting, Update
 * spawns at most one bubble per interval, counts bubbles per mouth quadrant around mouthCenter,
 * caps each quadrant, and sets hasEmittedInAllCorners once every quadrant reaches the minimum.
 * BrushOn starts emission together with an iTween ping-pong between the left and right targets,
 * while EmitOn and EmitOff drive emission alone. RemoveBubbles fades out and destroys every
 * spawned bubble, once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ToothBrushing : MonoBehaviour {

	public GameObject bubblePrefab;

	public Transform tip;

	public Transform leftTarget;
	public Transform middleTarget;
	public Transform rightTarget;
	public Transform mouthCenter;

	bool brushingIsOn = false;
	bool emitIsOn = false;
	bool emitWasOnLastFrame = false;

	float speed = 8;
	
	enum Target
	{
		Left,
		Middle,
		Right
	};

	Target currentTarget;

	List<GameObject> bubbles = new List<GameObject>();

	float timer = 0;
	float bubbleEmissionRate = .12f;
	
	bool bubblesAreMarkedForDestruction = false;

	public int totalNumberOfBubbles = 0;
	
	int maxNumberOfBubbles = 80;
	int maxBubblesPerCorner = 15;
	int minBubblesPerCorner = 4;

	int bubblesTopLeft;
	int bubblesTopRight;
	int bubblesBottomLeft;
	int bubblesBottomRight;
	
	public bool hasEmittedInAllCorners = false;
 
	// Use this for initialization
	void Start () 
	{
		currentTarget = Target.Middle;
	}
	
	// Update is called once per frame
	void Update () 
	{	
		// Once set, the flag is never cleared here, since the counters only grow.
		if(bubblesTopLeft >= minBubblesPerCorner && bubblesTopRight >= minBubblesPerCorner && bubblesBottomLeft >= minBubblesPerCorner && bubblesBottomRight >= minBubblesPerCorner)
		hasEmittedInAllCorners = true;
		
		timer -= Time.deltaTime;

		// At most one bubble per 0.12 s; the timer resets even while emission is off.
		if (timer < 0)
		{
			timer = bubbleEmissionRate;

			if (emitIsOn)
			{
				if(tip.position.x < mouthCenter.position.x && tip.position.y > mouthCenter.position.y)
				{
					// A full quadrant spawns nothing, and this return also skips the sound toggle
					// below, so that waits for a later frame.
					if(bubblesTopLeft >= maxBubblesPerCorner)
						return;
					
					bubblesTopLeft++;
				}
				else if(tip.position.x > mouthCenter.position.x && tip.position.y > mouthCenter.position.y)
				{
					if(bubblesTopRight >= maxBubblesPerCorner)
						return;
					
					bubblesTopRight++;
				}
				else if(tip.position.x < mouthCenter.position.x && tip.position.y < mouthCenter.position.y)
				{
					if(bubblesBottomLeft >= maxBubblesPerCorner)
						return;
					
					bubblesBottomLeft++;
				}
				else
				{
					if(bubblesBottomRight >= maxBubblesPerCorner)
						return;
					
					bubblesBottomRight++;
				}
				
				totalNumberOfBubbles++;
				
				GameObject bubble = GameObject.Instantiate(bubblePrefab);
				Vector3 position = tip.position;
				float size = .3f;
				// Scatters the bubble up to 0.15 units either way on x and y.
				position.x += ((Random.value*size) - (size/2));
				position.y += ((Random.value*size) - (size/2));
				bubble.transform.position = position;
				
				Vector3 scale = bubble.transform.localScale;
				scale *= 1 + ((Random.value)*0.25f);
				bubble.transform.localScale = scale;
				bubble.SendMessage("StartScaling");
				bubbles.Add(bubble);
			}
		}
		
		// Sound starts or stops only on the frame emission changes, playing the current
		// examination step's first instrument sound on loop.
		if (emitIsOn != emitWasOnLastFrame)
		{
			if (emitIsOn)
			{
				AudioLib.instance.PlaySFX(ExaminationController.instance.currentExaminationStep.sfxListOnInstrumentUse[0], true);
			}
			else
			{
				AudioLib.instance.StopLoopingSFX();
			}
		}
		emitWasOnLastFrame = emitIsOn;
	}
	
	public void BrushOn() 
	{
		if (!brushingIsOn)
		{	
			brushingIsOn = true;
			emitIsOn = true;
			MoveToLeft();
		}
	}
	
	public void BrushOff() 
	{
		if (brushingIsOn)
		{
			brushingIsOn = false;
			emitIsOn = false;
			MoveToMiddle();
		}
	}
	
	/// <summary>
	/// Clearing brushingIsOn lets the ping-pong end when its current move finishes, since
	/// MoveToLeft and MoveToRight check it.
	/// </summary>
	public void EmitOn() 
	{
		emitIsOn = true;
		brushingIsOn = false;
	}
	
	public void EmitOff() 
	{
		emitIsOn = false;
		brushingIsOn = false;
	}

	public void RemoveBubbles() 
	{	
		if (!bubblesAreMarkedForDestruction)
		{	
			bubblesAreMarkedForDestruction = true;
		
			foreach(GameObject bubble in bubbles)
			{
				// Staggers each fade to begin 0.5 to 1 s from now.
				float delay = (Random.value * 0.5f) + 0.5f;
				
				StartCoroutine(FadeOutBubble(bubble, delay));
			}
		}
	}
	
	IEnumerator FadeOutBubble(GameObject theBubble, float theDelay)
	{
		yield return new WaitForSeconds(theDelay);
		Debug.Log("RemoveBubble FAAAAAAADE");
		
		// Fades to alpha 0.01 over one second, then iTween calls DestroyBubble on this object with
		// the bubble.
		iTween.FadeTo(theBubble, iTween.Hash("alpha", 0.01f, "time", 1f, "oncomplete", "DestroyBubble", "oncompleteparams", theBubble, "oncompletetarget", gameObject));
	}
	
	void DestroyBubble(GameObject theBubble)
	{
		Destroy(theBubble);
	}
	
	void MoveToLeft()
	{
		if (!brushingIsOn)
			return;

		iTween.MoveTo(gameObject, iTween.Hash("position", leftTarget.transform.localPosition, "islocal", true, "speed", speed, "easetype", "linear", "oncomplete", "MoveToRight"));
	}
	
	void MoveToRight()
	{
		if (!brushingIsOn)
			return;
			
		iTween.MoveTo(gameObject, iTween.Hash("position", rightTarget.transform.localPosition, "islocal", true, "speed", speed, "easetype", "linear", "oncomplete", "MoveToLeft"));
	}
	
	void MoveToMiddle()
	{
		iTween.MoveTo(gameObject, iTween.Hash("position", middleTarget.transform.localPosition, "islocal", true, "speed", speed, "easetype", "linear"));
	}
}
