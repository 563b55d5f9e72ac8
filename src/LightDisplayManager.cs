/*
 * Runs a round-based vowel display. Round N shows the first N master objects on the Nth set of
 * target points, introduces them one by one, and then waits for a detected toy whose id matches
 * the current object's vowel before lighting it. Progress is a chain of states: ChangeState starts
 * the IntroObjects, LightObject and SendItemsToSubmarine coroutines by name, and each coroutine
 * ends by calling ChangeState or BeginRound for the next step. When every object in a round is
 * lit, the objects are pulled toward the suction target and the next round begins; after round
 * five the background lightens and the display idles. LoadObjects must run before StartGame, and
 * SetObjectTarget must run before a round ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LightDisplayManager : MonoBehaviour 
{
	// Constants
	private const float BG_FADE_LIFESPAN = 1.0f;
	/// <summary>
	/// This is also the per-step intro fade time in round one; later rounds use 1.5 seconds instead
	/// (see BeginRound).
	/// </summary>
	private const float INTRO_GLOW_LIFESPAN = 3.0f;
	/// <summary>
	/// Seconds a single finger must stay on the screen before Update stops the game.
	/// </summary>
	private const float TIME_TO_EXIT_GAME = 2.0f;

	// Enums
	public enum DISPLAY_STATES
	{
		IDLE,

		INTRO_OBJECTS,
		DARKEN_BG,
		HANDLE_INPUT,
		LIGHT_OBJECT,
		LIGHTEN_BG,
		SUB_PULL_OBJ
	}

	public enum ROUND
	{
		NULL,

		ONE,
		TWO,
		THREE,
		FOUR,
		FIVE,

		/// <summary>
		/// Sentinel one past FIVE, which BeginRound treats as the end of the game; the numeric
		/// value of ONE to FIVE is also the number of objects shown.
		/// </summary>
		COUNT
	}

	// Parameters
	public DISPLAY_STATES eDisplayState = DISPLAY_STATES.IDLE;
	public ROUND eCurrentRound = ROUND.NULL;

	public LightDisplayObject CurrentDisplayObj;
	public List<LightDisplayObject> lstMasterDisplayObjs;
	public List<LightDisplayObject> lstCurrentDisplayObjs;
	/// <summary>
	/// One array per round, indexed by round minus one; array i holds i+1 target points.
	/// </summary>
	public List<Transform[]> lstObjTargets;
	/// <summary>
	/// Index into lstCurrentDisplayObjs of the object waiting for its toy.
	/// </summary>
	public int nCurrentDisplayObj = 0;
	public ParticleSystem particleSystem;

	// Private Members
	private Transform trGradient;
	private Transform trSuctionTarget;
	/// <summary>
	/// Seconds the current single touch has been held.
	/// </summary>
	private float fExitGameCounter;
	/// <summary>
	/// Fade and wait time for the round in progress, set by BeginRound.
	/// </summary>
	private float fIntroGlowLifespan;

	//
	// Init
	//

	void Start()
	{
		{
			nCurrentDisplayObj = 0;
			lstCurrentDisplayObjs = new List<LightDisplayObject>();
		}

		return;
	}


	//
	// Loading
	//

	public void LoadObjects()
	{
		// Arrays are added in the order the groups appear among the children, and PlaceObjects
		// reads entry round minus one, so R1 to R5 must sit in that order.
		lstObjTargets = new List<Transform[]>();
		foreach (Transform tr in transform)
		{
			if (tr.name == "Gradient")
			{
				trGradient = tr;
			}
			else
			{
				switch (tr.name)
				{
					case "R1_Targets":
						{
							int i = 0;
							// Each group's array has a fixed length equal to its round number; a
							// group with more children than that throws, and one with fewer leaves
							// null slots.
							Transform[] targets = new Transform[1];
							foreach (Transform targ in tr)
								targets[i++] = targ;

							lstObjTargets.Add(targets);
						}
						break;

					case "R2_Targets":
						{
							int i = 0;
							Transform[] targets = new Transform[2];
							foreach (Transform targ in tr)
								targets[i++] = targ;

							lstObjTargets.Add(targets);
						}
						break;

					case "R3_Targets":
						{
							int i = 0;
							Transform[] targets = new Transform[3];
							foreach (Transform targ in tr)
								targets[i++] = targ;

							lstObjTargets.Add(targets);
						}
						break;

					case "R4_Targets":
						{
							int i = 0;
							Transform[] targets = new Transform[4];
							foreach (Transform targ in tr)
								targets[i++] = targ;

							lstObjTargets.Add(targets);
						}
						break;

					case "R5_Targets":
						{
							int i = 0;
							Transform[] targets = new Transform[5];
							foreach (Transform targ in tr)
								targets[i++] = targ;

							lstObjTargets.Add(targets);
						}
						break;
				}
			}
		}

		return;
	}


	//
	// Gameplay & Transitions
	//

	public void StartGame()
	{
		BeginRound();
	}


	public void StopGame()
	{
		this.fExitGameCounter = 0.0f;

		{
			foreach (LightDisplayObject ldo in lstCurrentDisplayObjs)
				ldo.RenderAll (false);

			// Setting FIVE makes BeginRound step to COUNT, which resets the round and runs
			// LIGHTEN_BG to fade out the background and go idle.
			this.eCurrentRound = ROUND.FIVE;
			BeginRound ();
			this.eCurrentRound = ROUND.NULL;

			// These names match the string form of StartCoroutine used in ChangeState, which is
			// what lets them be stopped by name.
			StopCoroutine ("IntroObjects");
			StopCoroutine ("LightObject");
			StopCoroutine ("SendItemsToSubmarine");
			// Stopped while waiting for a toy, the handler added on HANDLE_INPUT is removed here.
			BRILELORManager.instance.OnRodsDetected -= HandleOnRodsDetected;
		}

		return;
	}

	private void BeginRound()
	{
		// The round goes up by one on each call: from NULL this gives ONE, and from FIVE it gives
		// COUNT.
		this.eCurrentRound += 1;
		this.lstCurrentDisplayObjs.Clear ();
		this.nCurrentDisplayObj = 0;

		fIntroGlowLifespan = (this.eCurrentRound == ROUND.ONE) ? INTRO_GLOW_LIFESPAN : 1.5f;

		if (this.eCurrentRound == ROUND.COUNT)
		{
			this.eCurrentRound = ROUND.NULL;
			ChangeState (DISPLAY_STATES.LIGHTEN_BG);
		}
		else
		{
			{
				foreach (LightDisplayObject ldo in this.lstMasterDisplayObjs)
					ldo.bUsed = false;

				// A time of zero sets the scale at once, undoing the shrink to zero done in
				// SendItemsToSubmarine.
				foreach (LightDisplayObject ldo in this.lstMasterDisplayObjs)
					iTween.ScaleTo (ldo.gameObject, new Vector3 (3.0f, 3.0f, 3.0f), 0.0f);

				// Round N takes master objects 0 to N-1, so round three uses the first three and
				// the master list needs at least five entries. RevertSortingOrder undoes any
				// BringToFront from LightObject.
				for (int i = 0; i < (int)this.eCurrentRound; ++i)
				{
					LightDisplayObject ldo = this.lstMasterDisplayObjs [i]; 
					ldo.bUsed = true;
					ldo.RevertSortingOrder ();
					this.lstCurrentDisplayObjs.Add (ldo);
				}

				PlaceObjects ();
				ChangeState (DISPLAY_STATES.INTRO_OBJECTS);
			}
		}
	}

	private void PlaceObjects()
	{
		// Example: round three reads lstObjTargets[2] and puts objects 0, 1 and 2 on its three
		// points.
		int _roundIndex = (int)this.eCurrentRound - 1;
		for (int _objIndex = 0; _objIndex < (int)this.eCurrentRound; _objIndex++)
		{
			this.lstCurrentDisplayObjs [_objIndex].transform.position = this.lstObjTargets [_roundIndex] [_objIndex].position;
		}

		// The first object placed is the first one asked for.
		this.CurrentDisplayObj = this.lstCurrentDisplayObjs [0];
	}


	//
	// Game Logic 
	//
	void Update()
	{
		// Two or more touches leave the counter as it is; only lifting every finger resets it.
		if (Input.touchCount == 1)
		{
			this.fExitGameCounter += Time.deltaTime;
			// StopGame resets the counter, so holding on for another two seconds triggers it
			// again.
			if (this.fExitGameCounter >= TIME_TO_EXIT_GAME)
				StopGame ();
		}
		else if (Input.touchCount == 0)
		{
			this.fExitGameCounter = 0.0f;
		}
		return;
	}

	public void ChangeState(DISPLAY_STATES eState)
	{
		this.eDisplayState = eState;
		switch (this.eDisplayState)
		{
			case DISPLAY_STATES.INTRO_OBJECTS:
				StartCoroutine("IntroObjects");
				break;

			case DISPLAY_STATES.DARKEN_BG:
				// This only starts the fade; IntroObjects waits BG_FADE_LIFESPAN itself before
				// going on.
				iTween.ColorTo(this.trGradient.gameObject, new Color(1.0f, 1.0f, 1.0f, 0.8f), BG_FADE_LIFESPAN);
				break;

			case DISPLAY_STATES.HANDLE_INPUT:
				// The handler is added here and removed on LIGHT_OBJECT or by StopGame, so each
				// HANDLE_INPUT entry must be matched by one of them or the handler gets added twice.
				BRILELORManager.instance.OnRodsDetected += HandleOnRodsDetected;
				break;

			case DISPLAY_STATES.LIGHT_OBJECT:
				BRILELORManager.instance.OnRodsDetected -= HandleOnRodsDetected;
				StartCoroutine("LightObject");
				break;

			case DISPLAY_STATES.SUB_PULL_OBJ:
				StartCoroutine("SendItemsToSubmarine");
				break;

			case DISPLAY_STATES.LIGHTEN_BG:
				iTween.ColorTo(this.trGradient.gameObject, new Color(1.0f, 1.0f, 1.0f, 0.0f), BG_FADE_LIFESPAN);
				// IDLE has no case, so the display then rests until StartGame.
				ChangeState(DISPLAY_STATES.IDLE);
				break;
		}
	}

	public void SetObjectTarget(Transform tr)
	{
		this.trSuctionTarget = tr;
	}

	private void HandleOnRodsDetected (List<BRILELORFoundRod> foundRods)
	{
		// Only the first detected rod is compared, and the list must hold at least one; a wrong
		// toy leaves the state in HANDLE_INPUT.
		int _correctNumber = VowelsConstants.CharToToyId(CurrentDisplayObj.cVowel);
		if (foundRods[0].rod.number == _correctNumber)
			ChangeState(DISPLAY_STATES.LIGHT_OBJECT);
	}


	//
	// Coroutines
	//

	private IEnumerator IntroObjects()
	{
		// Example for round one with a 3 second lifespan: each object fades in over 3 s and holds
		// for 3 s, then its image and text fade out over 3 s while the glow stays full, and 0.5 s
		// passes before the next object.
		for (int i = 0; i < (int)this.eCurrentRound; i++)
		{
			this.lstCurrentDisplayObjs [i].RenderAll (true);
			this.lstCurrentDisplayObjs [i].SetAlphaObjects (0.75f, fIntroGlowLifespan);
			this.lstCurrentDisplayObjs [i].SetAlphaGlow (1.0f, fIntroGlowLifespan);

			yield return new WaitForSeconds (fIntroGlowLifespan);

			this.lstCurrentDisplayObjs [i].SetAlphaObjects (0.0f, fIntroGlowLifespan);
			this.lstCurrentDisplayObjs [i].SetAlphaGlow (1.0f, fIntroGlowLifespan);

			yield return new WaitForSeconds (0.5f);
		}

		//=================================================================
		// More than 1 round IntroObjects as been done and thus we still have leftover IntroObjects that have not faded out yet. we should fade them out now in 1 swift whoosh
		for (int i = 1; i < (int)this.eCurrentRound; i++)
		{
			// The loop starts at index 1 so that object 0, the first to be asked for, keeps its
			// glow.
			this.lstCurrentDisplayObjs[i].SetAlphaObjects(0.0f, fIntroGlowLifespan);
			this.lstCurrentDisplayObjs[i].SetAlphaGlow(0.0f, fIntroGlowLifespan);
		}
		//=================================================================

		ChangeState(DISPLAY_STATES.DARKEN_BG);
			// Waits out the background darkening before highlighting the object to find.
			yield return new WaitForSeconds(BG_FADE_LIFESPAN);

		this.CurrentDisplayObj.SetAlphaObjects (0.25f, fIntroGlowLifespan);
		this.CurrentDisplayObj.SetAlphaGlow (0.75f, fIntroGlowLifespan);

		ChangeState(DISPLAY_STATES.HANDLE_INPUT);
	}

	private IEnumerator LightObject()
	{
		// Raises this object's sorting orders above the others until BeginRound reverts them.
		this.CurrentDisplayObj.BringToFront ();

		this.CurrentDisplayObj.SetAlphaAll (1.0f, 1.0f);
			yield return new WaitForSeconds(1.5f);

		this.CurrentDisplayObj.SetTextInvisible ();
			yield return new WaitForSeconds(0.5f);

		// Example with two objects: after the first, the index becomes 1 and input is awaited
		// again; after the second it becomes 2, equal to the count, and the items go to the
		// submarine.
		if (++nCurrentDisplayObj < this.lstCurrentDisplayObjs.Count)
		{
			this.CurrentDisplayObj = this.lstCurrentDisplayObjs [nCurrentDisplayObj];
			this.CurrentDisplayObj.SetAlphaObjects (0.25f, fIntroGlowLifespan);
			this.CurrentDisplayObj.SetAlphaGlow (0.75f, fIntroGlowLifespan);
				yield return new WaitForSeconds(fIntroGlowLifespan);

			ChangeState(DISPLAY_STATES.HANDLE_INPUT);
		}
		else
		{
			ChangeState(DISPLAY_STATES.SUB_PULL_OBJ);
		}
	}

	private IEnumerator SendItemsToSubmarine() 
	{
		this.particleSystem.Play ();
		// trSuctionTarget must have been set by SetObjectTarget before this runs.
		foreach (LightDisplayObject ldo in this.lstCurrentDisplayObjs)
		{
			// No time is given to these tweens, so iTween's default duration applies; the 1.25
			// second wait follows.
			iTween.MoveTo(ldo.gameObject, iTween.Hash("position", this.trSuctionTarget.position, "easeType", iTween.EaseType.easeInCubic));
			iTween.ScaleTo(ldo.gameObject, iTween.Hash("scale", Vector3.zero, "easeType", iTween.EaseType.easeInCubic));
		}
			yield return new WaitForSeconds(1.25f);

		foreach (LightDisplayObject ldo in this.lstCurrentDisplayObjs)
		{
			ldo.RenderAll(false);
			ldo.SetAlphaAll(0.0f, 0.0f);
		}
		this.particleSystem.Stop ();
			yield return new WaitForSeconds(1.25f);

		// Starts the next round; after round five this reaches COUNT and ends the game.
		BeginRound ();
	}
}
