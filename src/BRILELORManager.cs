/*
 * Turns multitouch input into detections of physical toys ("rods") placed on the screen, or into
 * finger-count pseudo-rods when toy mode is off, and reports them to listeners. A
 * singleton-flagged manager becomes the shared instance in Awake and is kept across scene loads,
 * and the serialized rods list supplies each toy's reference geometry. Update runs one of two
 * pipelines. The newer one keeps a live currentRods list that it updates, extends and reports as
 * Began or Ended each frame. The legacy one calls FindRod to score touch combinations against rod
 * distances and reports new rods after a short delay. Play mode and unlock state persist in
 * PlayerPrefs, EmulateToy injects a toy for one processed frame in either pipeline, and ExpectToy
 * changes how the newer pipeline searches for one rod number.
 */
using UnityEngine;
using UnityEngine.Serialization;
using System.Collections.Generic;
using System;
using System.Linq;

public class BRILELORManager : MonoBehaviour {

	public delegate void OnUnlockedHandler();
	
	/// <summary>
	/// Only the presence of this PlayerPrefs key marks the game unlocked; the stored int is never
	/// read.
	/// </summary>
	private static readonly string UNLOCKED_KEY = "GAME_UNLOCKED";
	/// <summary>
	/// Static, so it is shared by every manager; the unlocked setter raises it each time it is set
	/// to true, even if the key already existed.
	/// </summary>
	public static BRILELORManager.OnUnlockedHandler OnUnlocked;

	/// <summary>
	/// Reference toys searched by both pipelines; keyboard mapping, emulation, ExpectToy and finger
	/// mode all look a rod up by its number field.
	/// </summary>
	public List<BRILELORRod> rods;


	public delegate void RodsDetectedhandler(List<BRILELORFoundRod> foundRods);
	public delegate void RodsRemovedhandler(List<BRILELORFoundRod> removedRods);

	/// <summary>
	/// The legacy pipeline passes the delayed, filtered list; the newer pipeline passes only rods
	/// whose phase is Began this frame.
	/// </summary>
	public RodsDetectedhandler OnRodsDetected;
	public RodsRemovedhandler OnRodsRemoved;
    public delegate void ModeChangedHandler();
    public ModeChangedHandler OnModeChanged;
    /// <summary>
    /// Upper bound on simultaneous touches for finger-mode detection in the newer pipeline; with
    /// more touches no pseudo-rod is created.
    /// </summary>
    public const int MAX_NB_FINGERS = 11;
    /// <summary>
    /// Lets the legacy path refresh rodsOnScreen in Update with no listener subscribed, without
    /// raising events.
    /// </summary>
    public bool forceUpdate = false;

    public enum FingerModeType {
        NumberOfFingers = 0,
        EmulateExternally = 1,
    }

    /// <summary>
    /// Legacy delay state: while waitingForDelay is true, detections collect in savedRodsDelay
    /// until realtime reaches endDelay.
    /// </summary>
    private bool waitingForDelay = false;
	private float endDelay;

	private int lastTouchCount;

	/// <summary>
	/// Only consulted by FindRod when toy mode is off; EmulateExternally yields no finger rod
	/// there.
	/// </summary>
	public FingerModeType fingerModeType = FingerModeType.NumberOfFingers;

	/// <summary>
	/// Set by the positioned EmulateToy overload and cleared when the emulated toy is consumed, so
	/// the forced position applies once.
	/// </summary>
	private bool emulatedToyPositionForced = false;
	private Vector2 emulatedToyForcedPosition = new Vector2();
	public float emulatedToysAngle = 0f;
	public bool allowGUI = false;

	/// <summary>
	/// Chooses the Update pipeline: true for the currentRods path, false for the FindRod path.
	/// </summary>
	public bool useNewMethod = false;

	private Dictionary<KeyCode, BRILELORRod> keyboardMapping = new Dictionary<KeyCode, BRILELORRod>();

	private static BRILELORManager _instance;
	public static BRILELORManager instance {
		get {
			if(_instance == null) {
				// When nothing has been set yet, the first BRILELORManager in the scene whose singleton
				// flag is set is used. This is null if none exists.
				var managers = new List<BRILELORManager>(FindObjectsOfType<BRILELORManager>());
				_instance = managers.Find(obj => obj.singleton == true);
			}
			
			return _instance;
		}
	}

	/// <summary>
	/// Unlock state lives in PlayerPrefs and is saved immediately on each change.
	/// </summary>
	public bool unlocked {
        get {
	        return PlayerPrefs.HasKey(UNLOCKED_KEY);
        }
		
		set {
			if (value) {
	            PlayerPrefs.SetInt(UNLOCKED_KEY, 0);
	            PlayerPrefs.Save();
	
	            if (OnUnlocked != null) {
	                OnUnlocked();
	            }
        	}
        	else {
        		PlayerPrefs.DeleteKey(UNLOCKED_KEY);
        		PlayerPrefs.Save();
        	}
		}
    }

    [SerializeField]
	private bool toyModeEnabled = true;
	/// <summary>
	/// Setting it persists the mode only on a singleton-flagged manager, then always notifies
	/// OnModeChanged, even when the value is unchanged.
	/// </summary>
	public bool toyMode {
        get {
        	return toyModeEnabled;
        }
		
		set {
			toyModeEnabled = value;
			if(singleton) {
				PlayerPrefs.SetInt(PLAY_MODE_KEY, (value) ? 1 : 0);
			}

   			if (OnModeChanged != null) {
				OnModeChanged();
			}
			
		}
    }
	/// <summary>
	/// Alias of toyMode; setting it goes through the same persistence and notification.
	/// </summary>
	public bool withRods {
        get {
        	return toyMode;
        }
		
		set {
			toyMode = value;
		}
    }

	/// <summary>
	/// Marks this manager as eligible to be the shared instance; only such managers persist the
	/// play mode and survive scene loads.
	/// </summary>
	[SerializeField]
	private bool singleton = true;

	public float maxApproxAndroid = 15f;
	public float maxApproxIOS = 3f;
	public float strictModeMaxApproxAndroid = 5f;
	public float strictModeMaxApproxIOS = 2.5f;
	/// <summary>
	/// Base tolerance before scaling; Awake and the strictMode setter assign it from the Android
	/// fields.
	/// </summary>
	private float _maxApprox = 3f;
    /// <summary>
    /// Effective tolerance, compared in FindRod against distances already converted to millimetres;
    /// e.g. a base of 3 with a multiplier of 1.5 gives 4.5.
    /// </summary>
    public float maxApprox {
        get {
            return _maxApprox * BRILELORUtils.approxMultiplier;
        }
    }

    private bool _hasATwoTouchPointsToy = false;
    private bool _hasATwoTouchPointsToyIsInitialized = false;
    /// <summary>
    /// True if any rod uses two touch points; the rods list is rescanned on each read while the
    /// initialized flag stays false.
    /// </summary>
    public bool hasATwoTouchPointsToy {
        get {
            if(!_hasATwoTouchPointsToyIsInitialized) {
                _hasATwoTouchPointsToy = false;
                foreach (BRILELORRod r in rods)
                {
                    if (r.twoTouchPoints)
                    {
                        _hasATwoTouchPointsToy = true;
                    }
                }
            }
            return _hasATwoTouchPointsToy;
        }
    }

	/// <summary>
	/// Seconds of realtime the legacy pipeline waits after a new rod appears, collecting further
	/// detections before raising OnRodsDetected.
	/// </summary>
	public float detectionDelay = 0.1f;
	private List<BRILELORFoundRod> savedRodsDelay = new List<BRILELORFoundRod>();

	/// <summary>
	/// When set, the legacy pipeline keeps recently lifted touches so FindRod can still match them;
	/// when cleared, savedTouches becomes null and FindRod reads live touches.
	/// </summary>
	public bool saveTouches = true;
	private List<Touch> savedTouches = new List<Touch>();

    /// <summary>
    /// Rod number to inject on the next processed frame; -1 means none.
    /// </summary>
    private int emulatedToy = -1;
	/// <summary>
	/// Mouse position normalized to 0..1 on each axis; e.g. (960, 270) on a 1920x1080 screen gives
	/// (0.5, 0.25).
	/// </summary>
	public Vector2 emulatedToysPosition {
		get {
			var pos = Input.mousePosition;
			return new Vector2(Mathf.Clamp01(pos.x / Screen.width), Mathf.Clamp01(Input.mousePosition.y / Screen.height));
		}
	}

	/// <summary>
	/// Lets FindRod look for a second toy placed against a matched three-point rod among the
	/// leftover touches.
	/// </summary>
	public bool allowAttachedToys = true;

	[FormerlySerializedAs("detectOnlyInBeganPhase")]
	public bool _detectOnlyInBeganPhase = true;
	/// <summary>
	/// BRILELORUtils.enablePhaseCheck overrides the serialized value when it is 0 (off) or 1 (on);
	/// any other value defers to the field.
	/// </summary>
	public bool detectOnlyInBeganPhase {
		get {
            if (BRILELORUtils.enablePhaseCheck == 0) return false;
            if (BRILELORUtils.enablePhaseCheck == 1) return true;
            return _detectOnlyInBeganPhase;
        }
	}

	/// <summary>
	/// Last FindRod result in the legacy pipeline; compared with the next result to find rods that
	/// just appeared.
	/// </summary>
	private List<BRILELORFoundRod> _rodsOnScreen = new List<BRILELORFoundRod>();
	public List<BRILELORFoundRod> rodsOnScreen {
		get {
			return _rodsOnScreen;
		}
	}

	public const string PLAY_MODE_KEY = "PlayMode";

	public void ToggleRods() {
		withRods = !withRods;
		Debug.Log("ToggleRods(),withRods:" + withRods);
	}

	private bool _tappingObjectInScene = false;
	/// <summary>
	/// Opens a one-second window during which FindRod does not turn a lone touch into a finger-mode
	/// rod; calling again restarts the window.
	/// </summary>
	public void TapObjectInScene() {
		if(_tappingObjectInScene) {
			CancelInvoke("CancelTapObject");
		}

		_tappingObjectInScene = true;
		Invoke("CancelTapObject", 1f);
	}
	private void CancelTapObject() {
		_tappingObjectInScene = false;
	}


	private void Awake() {
		// Unless the store is a demo build, the saved play mode overrides the inspector value;
		// demo builds still end with whatever PlayerPrefs holds, because its read below runs afterwards.
		if(singleton) {
			// A later singleton-flagged manager replaces the existing instance and destroys the
			// earlier one's GameObject.
			if(_instance == null) {
				_instance = this;
			}
			else if(_instance != this) {
				Debug.LogWarning("Second instance of BRILELORManager. Replace the original with new instance.");
				Destroy(_instance.gameObject);
				_instance = this;
			}

			if(StoreSelection.store == StoreSelection.Store.InStoreDemo || StoreSelection.store == StoreSelection.Store.IXDARIXDemo) {
	            instance.withRods = true;
	            instance.toyMode = true;
			}

			// Assigning withRods runs the toyMode setter, so the value is written back to
			// PlayerPrefs and OnModeChanged fires.
			withRods = PlayerPrefs.GetInt(PLAY_MODE_KEY, 0) > 0;
		}


		// Runs for every manager, so each starts with the non-strict Android tolerance.
		_maxApprox = maxApproxAndroid;
	}

	/// <summary>
	/// Rods without that number are skipped, so a missing rod simply gets no key; Dictionary.Add
	/// would throw if a key were mapped twice.
	/// </summary>
	private void AddToKeyboardMapping(KeyCode keyCode, int number) {
		var rod = rods.Find(r => r.number == number);
		if(rod != null) {
			keyboardMapping.Add(keyCode, rod);
		}
	}

	private void Start() {
		if(singleton) {
			// Only a singleton-flagged manager survives scene loads, matching the instance getter,
			// which looks for that flag.
			DontDestroyOnLoad(gameObject);
		}


		// Both Q..T and the number keys 1..5 map to rods 1..5.
		AddToKeyboardMapping(KeyCode.Q, 1);
		AddToKeyboardMapping(KeyCode.W, 2);
		AddToKeyboardMapping(KeyCode.E, 3);
		AddToKeyboardMapping(KeyCode.R, 4);
		AddToKeyboardMapping(KeyCode.T, 5);

		AddToKeyboardMapping(KeyCode.Alpha1, 1);
		AddToKeyboardMapping(KeyCode.Alpha2, 2);
		AddToKeyboardMapping(KeyCode.Alpha3, 3);
		AddToKeyboardMapping(KeyCode.Alpha4, 4);
		AddToKeyboardMapping(KeyCode.Alpha5, 5);
		InitRods();

		StartCoroutine(BRILELORUtils.InitDPI());
	}
	
	private bool _strictMode = false;
	/// <summary>
	/// Switches the base tolerance between the strict and normal Android values.
	/// </summary>
	public bool strictMode {
		get {
			return _strictMode;
		}
		set {
			_strictMode = value;
			if(value) {
				_maxApprox = strictModeMaxApproxAndroid;
			}
			else {
				_maxApprox = maxApproxAndroid;
			}
		}
	}	

	/// <summary>
	/// ContextMenu lets this run from the Inspector as well as from Start.
	/// </summary>
	[ContextMenu("Init rods")]
	public void InitRods() {
		foreach (BRILELORRod rod in rods)
		{
			rod.Init(this);
		}
	}

    /// <summary>
    /// In toy mode every group of three touches is compared with each three-point rod, each match
    /// (with any attached toy) becomes a separate candidate solution, leftover pairs are tried
    /// against two-point rods, and BestSolution picks one list. With toy mode off it returns at
    /// most one finger-count rod, and a pending emulated toy replaces the whole result.
    /// </summary>
    public List<BRILELORFoundRod> FindRod() {
		var foundRods = new List<BRILELORFoundRod>();
		
		if(withRods) {
	        var solutions = new List<List<BRILELORFoundRod>>();
			var solutionsApprox = new List<float>();
			var approx = 0f;



			List<Touch> touches;
			// Saved touches include recently lifted ones, so a toy whose contacts flicker can
			// still be matched.
			if(savedTouches != null) {
				touches = savedTouches;
			}
			else {
				touches = new List<Touch>(Input.touches);
			}

			var usedTouches = new List<int>();
			// Each group names three touch indices and, in left, the indices not among them.
			foreach(var groups in Tuple<int>.CombinationsAmong(touches.Count)) {
				var t1 = touches[groups.a];
				var t2 = touches[groups.b];
				var t3 = touches[groups.c];

				if(detectOnlyInBeganPhase) {
			        // A triple is tried only if at least one of its touches began this frame, so
			        // resting toys are not re-detected each frame.
			        if(t1.phase != TouchPhase.Began && t2.phase != TouchPhase.Began && t3.phase != TouchPhase.Began) continue;
		        }

				var p1 = t1.position;
				var p2 = t2.position;
				var p3 = t3.position;

				// Side lengths in millimetres; comparing sorted sides makes the match independent
				// of touch order and rotation.
				var d1 = (p1-p2).magnitude * BRILELORUtils.PIXELS_TO_MILLIMETERS;
				var d2 = (p2-p3).magnitude * BRILELORUtils.PIXELS_TO_MILLIMETERS;
				var d3 = (p3-p1).magnitude * BRILELORUtils.PIXELS_TO_MILLIMETERS;
				var max = Mathf.Max(d1,d2,d3);
				var min = Mathf.Min(d1,d2,d3);
				// The median is the middle side: with sides 10, 20 and 30 mm, med = 20. If two sides
				// are equal, it is the tied value.
				var med = Mathf.Max(Mathf.Min(d1, d2), Mathf.Min(Mathf.Max(d1, d2), d3));
				
				foreach (BRILELORRod rod in rods.FindAll(obj => !obj.twoTouchPoints))
				{
					var dMaxError = Mathf.Abs(max - rod.dMax);
					var dMinError = Mathf.Abs(min - rod.dMin);
					var dMedError = Mathf.Abs(med - rod.dMed);

					// All three sides must be within tolerance. E.g. sides 30, 20 and 10 mm
					// against a rod of 31, 19 and 10 with maxApprox 3 give errors 1, 1 and 0,
					// which pass, and approx = 0.67.
					if(dMaxError < maxApprox && dMinError < maxApprox && dMedError < maxApprox) {
						approx = (dMaxError + dMinError + dMedError) / 3f;
						var foundRod = new BRILELORFoundRod(rod, p1, p2, p3, d1, d2, d3);
						foundRods.Add(foundRod);

						// Touches of a matched triple are recorded so the two-point pass skips
						// them; they stay recorded whether or not this solution is chosen.
						usedTouches.Add(groups.a);
						usedTouches.Add(groups.b);
						usedTouches.Add(groups.c);

						if(allowAttachedToys) {
							var expectedAttachedRods = ExpectedAttachedRods(foundRod);

							var potentialRods = new Dictionary<BRILELORFoundRod, List<TouchApprox>>();
							// Each leftover touch within maxApprox of any predicted point of an
							// expected rod counts toward that rod, together with its distance to
							// the nearest point.
							foreach (int touchIndex in groups.left)
							{
								var touch = touches[touchIndex];
								var pos = touch.position;
								foreach (BRILELORFoundRod r in expectedAttachedRods)
								{
									var da = (pos - r.a).magnitude * BRILELORUtils.PIXELS_TO_MILLIMETERS;
									var db = (pos - r.b).magnitude * BRILELORUtils.PIXELS_TO_MILLIMETERS;
									var dc = (pos - r.c).magnitude * BRILELORUtils.PIXELS_TO_MILLIMETERS;
									
									var d = Mathf.Min(da,db,dc);
									if(d < maxApprox) {
										List<TouchApprox> approxes;
										if (potentialRods.TryGetValue(r, out approxes))
										{
											approxes.Add(new TouchApprox(touchIndex, d));
										}
										else {
											approxes = new List<TouchApprox>();
											approxes.Add(new TouchApprox(touchIndex, d));
											potentialRods.Add(r, approxes);
										}
									}
								}
							}
							

							// Only the candidates with the most matching touches survive, and
							// among them the one with the lowest mean distance is added.
							RemoveFewerTouches(potentialRods);
							BRILELORFoundRod attachedRod;
							List<TouchApprox> attachedTouches;
							if(LowerApprox(potentialRods, out attachedRod, out attachedTouches)) {
								foundRods.Add(attachedRod);
								foreach (TouchApprox touch in attachedTouches)
								{
									usedTouches.Add(touch.touchIndex);
								}
							}
						}

	                    // Each match becomes its own solution, so overlapping triples compete
	                    // instead of all being reported.
	                    solutions.Add(foundRods);
	                    solutionsApprox.Add(approx);
	                    foundRods = new List<BRILELORFoundRod>();
					}
				}

			}

			if(hasATwoTouchPointsToy)
			{
				foreach (Duple<int> duple in Duple<int>.CombinationsAmong(touches.Count))
				{
					// Pairs that share a touch with a three-point match or an earlier two-point
					// match are skipped.
					if(usedTouches.Contains(duple.a) || usedTouches.Contains(duple.b)) continue;
					
					var t1 = touches[duple.a];
					var p1 = t1.position;
					var p2 = touches[duple.b].position;
					var d12 = (p1-p2).magnitude * BRILELORUtils.PIXELS_TO_MILLIMETERS;
					foreach (BRILELORRod rod in rods.FindAll(obj => obj.twoTouchPoints))
					{
						var d12Error = Mathf.Abs(d12 - rod.d12);
						// Each two-point match is stored with the current approx, which is 0
						// unless a three-point match set it earlier in this call.
						if(d12Error < maxApprox) {
							var foundRod = new BRILELORFoundRod(rod, p1, p2, Vector2.zero, d12, 0f, 0f);
							foundRods.Add(foundRod);

							usedTouches.Add(duple.a);
							usedTouches.Add(duple.b);

		                    solutions.Add(foundRods);
		                    solutionsApprox.Add(approx);
		                    foundRods = new List<BRILELORFoundRod>();
						}
					}
				}
			}



			// Empty when no solution was found.
			foundRods = BestSolution(solutions, solutionsApprox);
        }
        else if(fingerModeType == FingerModeType.NumberOfFingers) {
			// A single touch is ignored during the TapObjectInScene window; two or more touches
			// are always counted.
			if(Input.touchCount > 0 && (Input.touchCount > 1 || !_tappingObjectInScene)) {
				var positions = new List<Vector2>();
				foreach (var touch in Input.touches)
				{
					positions.Add(touch.position);
				}

				// The finger count picks the rod whose number equals it; with no such rod, Find
				// yields null and the BRILELORFoundRod is built with that null.
				foundRods.Add(new BRILELORFoundRod(rods.Find(r => r.number == Input.touchCount), positions, null)); 
			}
		}

		lastTouchCount = Input.touchCount;

		// An emulated toy replaces whatever was detected and is consumed, so it appears in one
		// result only.
		if(emulatedToy > -1) {
			foundRods = new List<BRILELORFoundRod>();
			var pos = emulatedToyPositionForced ? emulatedToyForcedPosition : emulatedToysPosition;
			foundRods.Add(new BRILELORFoundRod(rods.Find(r => r.number == emulatedToy), pos, emulatedToysAngle));
			emulatedToy = -1;
			emulatedToyPositionForced = false;
		}

		return foundRods;
	}

	/// <summary>
	/// Predicts where each other rod would touch if placed beside foundRod, but only when the two
	/// rod numbers sum to at most 7; e.g. rods 3 and 4 qualify, 3 and 5 do not. The other rod's
	/// points are shifted by half the sum of both sizes along one axis in four sign combinations of
	/// shift and points, rotated by foundRod.angle around its center, and returned after duplicates
	/// are removed.
	/// </summary>
	private List<BRILELORFoundRod> ExpectedAttachedRods(BRILELORFoundRod foundRod) {
		var result = new List<BRILELORFoundRod>();
		foreach (BRILELORRod rod in rods)
		{
			if(rod != foundRod.rod && foundRod.rod.number + rod.number <= 7) {
				// MILLIMETERS_TO_PIXELS puts sizes and rod points in screen pixels, the same units
				// as the touch positions they are later measured against.
				var centerOffset = new Vector2((foundRod.rod.size + rod.size) * 0.5f * BRILELORUtils.MILLIMETERS_TO_PIXELS, 0f);
				var p = centerOffset + BRILELORUtils.Swapped(rod.p1) * BRILELORUtils.MILLIMETERS_TO_PIXELS;
				var a = foundRod.center + BRILELORUtils.Rotated(p, foundRod.angle * Mathf.Deg2Rad);
				p = centerOffset + BRILELORUtils.Swapped(rod.p2) * BRILELORUtils.MILLIMETERS_TO_PIXELS;
				var b = foundRod.center + BRILELORUtils.Rotated(p, foundRod.angle * Mathf.Deg2Rad);
				p = centerOffset + BRILELORUtils.Swapped(rod.p3) * BRILELORUtils.MILLIMETERS_TO_PIXELS;
				var c = foundRod.center + BRILELORUtils.Rotated(p, foundRod.angle * Mathf.Deg2Rad);
				var expectedRod = new BRILELORFoundRod(rod, a, b, c);
				result.Add(expectedRod);

				p = centerOffset - BRILELORUtils.Swapped(rod.p1) * BRILELORUtils.MILLIMETERS_TO_PIXELS;
				a = foundRod.center + BRILELORUtils.Rotated(p, foundRod.angle * Mathf.Deg2Rad);
				p = centerOffset - BRILELORUtils.Swapped(rod.p2) * BRILELORUtils.MILLIMETERS_TO_PIXELS;
				b = foundRod.center + BRILELORUtils.Rotated(p, foundRod.angle * Mathf.Deg2Rad);
				p = centerOffset - BRILELORUtils.Swapped(rod.p3) * BRILELORUtils.MILLIMETERS_TO_PIXELS;
				c = foundRod.center + BRILELORUtils.Rotated(p, foundRod.angle * Mathf.Deg2Rad);
				expectedRod = new BRILELORFoundRod(rod, a, b, c);
				result.Add(expectedRod);

				p = -centerOffset + BRILELORUtils.Swapped(rod.p1) * BRILELORUtils.MILLIMETERS_TO_PIXELS;
				a = foundRod.center + BRILELORUtils.Rotated(p, foundRod.angle * Mathf.Deg2Rad);
				p = -centerOffset + BRILELORUtils.Swapped(rod.p2) * BRILELORUtils.MILLIMETERS_TO_PIXELS;
				b = foundRod.center + BRILELORUtils.Rotated(p, foundRod.angle * Mathf.Deg2Rad);
				p = -centerOffset + BRILELORUtils.Swapped(rod.p3) * BRILELORUtils.MILLIMETERS_TO_PIXELS;
				c = foundRod.center + BRILELORUtils.Rotated(p, foundRod.angle * Mathf.Deg2Rad);
				expectedRod = new BRILELORFoundRod(rod, a, b, c);
				result.Add(expectedRod);

				p = -centerOffset - BRILELORUtils.Swapped(rod.p1) * BRILELORUtils.MILLIMETERS_TO_PIXELS;
				a = foundRod.center + BRILELORUtils.Rotated(p, foundRod.angle * Mathf.Deg2Rad);
				p = -centerOffset - BRILELORUtils.Swapped(rod.p2) * BRILELORUtils.MILLIMETERS_TO_PIXELS;
				b = foundRod.center + BRILELORUtils.Rotated(p, foundRod.angle * Mathf.Deg2Rad);
				p = -centerOffset - BRILELORUtils.Swapped(rod.p3) * BRILELORUtils.MILLIMETERS_TO_PIXELS;
				c = foundRod.center + BRILELORUtils.Rotated(p, foundRod.angle * Mathf.Deg2Rad);
				expectedRod = new BRILELORFoundRod(rod, a, b, c);
				result.Add(expectedRod);
			}
		}
		BRILELORUtils.RemoveDuplicates(result);
		return result;
	}

	/// <summary>
	/// Prefers the solution with the most rods and breaks ties by lower approx; e.g. [2] at 0.5 and
	/// [2, 4] at 1.2 yield [2, 4]. Returns an empty list when there are no solutions, and prints
	/// each candidate.
	/// </summary>
	private List<BRILELORFoundRod> BestSolution(List<List<BRILELORFoundRod>> solutions, List<float> solutionsApprox) {
		var bestSolution = new List<BRILELORFoundRod>();
		var max = 0;
		var approx = float.MaxValue;
        for (int i =0; i < solutions.Count; i++) {
            var solution = solutions[i];
            var count = solution.Count;
			var sApprox = solutionsApprox[i];

 		    string debug = string.Empty;
            foreach (var item in solution) {
                debug += item.rod.number + " ";
            }
            debug += " approx " + sApprox;
            print(debug);

			if(count > max || (count == max && sApprox < approx)) {
				bestSolution = solution;
				max = count;
				approx = sApprox;
			}
		}

		return bestSolution;
	}

	/// <summary>
	/// Keeps only the candidates matched by the largest number of touches; ties are all kept, e.g.
	/// counts 2, 2 and 1 leave the two with 2.
	/// </summary>
	private void RemoveFewerTouches(Dictionary<BRILELORFoundRod, List<TouchApprox>> potentialRods) {
		var maxCount = 0;
		foreach (KeyValuePair<BRILELORFoundRod, List<TouchApprox>> pair in potentialRods)
		{
			maxCount = Mathf.Max(maxCount, pair.Value.Count);
		}
		List<BRILELORFoundRod> fewerTouches = new List<BRILELORFoundRod>();
		foreach (KeyValuePair<BRILELORFoundRod, List<TouchApprox>> pair in potentialRods)
		{
			if(pair.Value.Count < maxCount)
			{
				fewerTouches.Add(pair.Key);
			}
		}
		foreach (BRILELORFoundRod removeRod in fewerTouches)
		{
			potentialRods.Remove(removeRod);
		}
	}

	/// <summary>
	/// Same filtering for candidates keyed to plain touch indices.
	/// </summary>
	private void RemoveFewerTouches(Dictionary<BRILELORFoundRod, List<int>> potentialRods) {
		var maxCount = 0;
		foreach (KeyValuePair<BRILELORFoundRod, List<int>> pair in potentialRods)
		{
			maxCount = Mathf.Max(maxCount, pair.Value.Count);
		}
		List<BRILELORFoundRod> fewerTouches = new List<BRILELORFoundRod>();
		foreach (KeyValuePair<BRILELORFoundRod, List<int>> pair in potentialRods)
		{
			if(pair.Value.Count < maxCount)
			{
				fewerTouches.Add(pair.Key);
			}
		}
		foreach (BRILELORFoundRod removeRod in fewerTouches)
		{
			potentialRods.Remove(removeRod);
		}
	}

	/// <summary>
	/// Picks the candidate with the lowest mean distance; with the lists FindRod builds, which hold
	/// at least one entry each, it returns false only for an empty dictionary.
	/// </summary>
	private bool LowerApprox(Dictionary<BRILELORFoundRod, List<TouchApprox>> potentialRods, out BRILELORFoundRod foundRod, out List<TouchApprox> touchApproxes) {
		foundRod = null;
		touchApproxes = null;
		var lowerApprox = float.MaxValue;
		foreach (KeyValuePair<BRILELORFoundRod, List<TouchApprox>> pair in potentialRods)
		{
			float approx = 0;
			foreach (TouchApprox touch in pair.Value)
			{
				approx += touch.approx;
			}
			approx /= pair.Value.Count;
			if(approx < lowerApprox) {
				foundRod = pair.Key;
				touchApproxes = pair.Value;
				lowerApprox = approx;
			}
		}

		return lowerApprox != float.MaxValue;
	}

	/// <summary>
	/// Rods tracked across frames by the newer pipeline; their fingerIds mark which touches are
	/// claimed.
	/// </summary>
	private List<BRILELORFoundRod> _currentRods = new List<BRILELORFoundRod>();
	public List<BRILELORFoundRod> currentRods {
		get {
			return _currentRods;
		}
		private set {
			_currentRods = value;
		}
	}

	/// <summary>
	/// Runs first in Update, so a rod that ended last frame was reported once by RaiseEvents before
	/// it is dropped.
	/// </summary>
	private void RemoveEndedRods() {
		currentRods.RemoveAll(foundRod => foundRod.phase == TouchPhase.Ended || foundRod.phase == TouchPhase.Canceled);
	}

	private void UpdateCurrentRods() {
		// The unused list is rebuilt for each rod and excludes the finger ids of every tracked
		// rod, this one included.
		currentRods.ForEach(foundRod => foundRod.Update(GetCurrentlyUnusedTouches()));
	}

	public List<int> GetCurrentlyUsedTouchIds() {
		List<int> res = new List<int>();
		currentRods.ForEach(foundRod => res.AddRange(foundRod.fingerIds));
		return res;
	}

	/// <summary>
	/// Live finger ids minus those claimed by currentRods; e.g. touches 0, 1 and 2 with a rod
	/// holding 0 and 2 leave [1].
	/// </summary>
	public List<int> GetCurrentlyUnusedTouchIds() {
		List<int> res = new List<int>(Input.touches.Select(touch => touch.fingerId));
		List<int> used = GetCurrentlyUsedTouchIds();
		res.RemoveAll(i => used.Contains(i));
		return res;
	}

	/// <summary>
	/// Resolves each unused finger id back to its Touch through InputUtils.
	/// </summary>
	public List<Touch> GetCurrentlyUnusedTouches() {
		List<int> notUsed = GetCurrentlyUnusedTouchIds();
		return notUsed.Select(id => InputUtils.GetTouchFromFingerId(id)).ToList();
	}

	/// <summary>
	/// In toy mode each rod searches the unclaimed touches; the rod numbered expectedToy uses the
	/// expected-rod search and reports the DPI it used to the ExpectToy callback. With toy mode
	/// off, a single pseudo-rod built from the touch count is added only when no tracked rod is in
	/// a phase other than Ended.
	/// </summary>
	private void LookForNewRods() {
		foreach (BRILELORRod r in rods) {
			if (toyMode) {
				BRILELORPossibleRod possibleRod;
				if (expectedToy == r.number) {
					float screenDPIUsed = 0f;
					possibleRod = r.FindExpectedRodFromTouches(GetCurrentlyUnusedTouches(), out screenDPIUsed);
					if (possibleRod != null && onExpectedToyDetected != null) {
						onExpectedToyDetected(screenDPIUsed);
					}
				}
				else {
					possibleRod = r.FindRodFromTouches(GetCurrentlyUnusedTouches());
				}
				if (possibleRod != null) {
					currentRods.Add(possibleRod.foundRod);
				}
			}
		}
		if (!toyMode) {
			if (!currentRods.Any(fr => fr.phase != TouchPhase.Ended)) {
				if (Input.touchCount > 0 && Input.touchCount <= MAX_NB_FINGERS) {
					// A single touch over an NGUI overlay is not counted as a finger.
					if (Input.touchCount == 1 && NGUIUtils.isCursorOverOverlayUI()) {
						Debug.Log("Finger mode Toy detection canceled because over NGUI");
					} else {
						var positions = new List<Vector2>();
						var fingerIds = new List<int>();
						foreach (var touch in Input.touches) {
							positions.Add(touch.position);
							fingerIds.Add(touch.fingerId);
						}
						// The pseudo-rod takes every current touch and is built from the touch
						// count.
						currentRods.Add(new BRILELORFoundRod(new BRILELORRod(Input.touchCount), positions, fingerIds));
					}
				}
			}
		}
	}

	/// <summary>
	/// Reports rods in phase Began to OnRodsDetected and rods in phase Ended to OnRodsRemoved,
	/// skipping empty lists; Canceled rods are dropped next frame without being reported.
	/// </summary>
	private void RaiseEvents() {
		if (OnRodsDetected != null) {
			var found = currentRods.FindAll((fr) => fr.phase == TouchPhase.Began);
            if (found.Count > 0) 
                OnRodsDetected(found);
		}
		
		if (OnRodsRemoved != null) {
			var removed = currentRods.FindAll((fr) => fr.phase == TouchPhase.Ended);
			if (removed.Count > 0)
				OnRodsRemoved(removed);
		}
	}

	/// <summary>
	/// Adds a pending emulated toy to the tracked rods and consumes the request.
	/// </summary>
	private void RegisterEmulatedToys() {
		if (emulatedToy > -1) {
			var pos = emulatedToyPositionForced ? emulatedToyForcedPosition : emulatedToysPosition;
			currentRods.Add(new BRILELORFoundRod(rods.Find(r => r.number == emulatedToy), pos, emulatedToysAngle));
			emulatedToy = -1;
			emulatedToyPositionForced = false;
		}
	}

    /// <summary>
    /// In the newer pipeline ended rods are dropped before the survivors update, and new rods are
    /// searched after that, so touches held by tracked rods stay claimed.
    /// </summary>
    private void Update() {
		if (useNewMethod) {
			RemoveEndedRods();
			UpdateCurrentRods();
			RegisterEmulatedToys();
			LookForNewRods();
			RaiseEvents();
		}
		else if (OnRodsDetected != null || OnRodsRemoved != null) {
			// Creates or drops the saved list when saveTouches changes at runtime.
			if(saveTouches && savedTouches == null) {
				savedTouches = new List<Touch>();
			}
			else if(!saveTouches && savedTouches != null) {
				savedTouches = null;
			}

			if(saveTouches) {
				if(Input.touchCount == 0) {
					savedTouches.Clear();
				}
				else {
					// The merged list starts from the live touches and adds saved ones whose
					// finger did not move this frame and that lie farther than twice maxApprox
					// from every live touch; a lifted contact stays available, while a moved one
					// is replaced by its live touch.
					var newSavedTouches = new List<Touch>(Input.touches);
					var fingersAdded = new List<int>();
					foreach (var t in Input.touches) {
						if(t.phase == TouchPhase.Moved) {
							fingersAdded.Add(t.fingerId);
						}
					}

					foreach (Touch t in savedTouches) {
						if(!fingersAdded.Contains(t.fingerId) && !newSavedTouches.Exists(obj => BRILELORUtils.IsCloserThan(t.position, obj.position, maxApprox * 2f))) {
							newSavedTouches.Add(t);
						}
					}

					savedTouches = newSavedTouches;
				
				}
			}

	        var rodsFound = FindRod();
			// Previous detections are kept to tell which rods are new this frame.
			var prevRodsOnScreen = rodsOnScreen;
			_rodsOnScreen = rodsFound;
			
			if (OnRodsDetected != null) {
				// Once the delay expires, the collected rods are filtered and reported a single
				// time.
				if(waitingForDelay && Time.realtimeSinceStartup >= endDelay) {
					// Sorting by rod number makes the filtering below keep the lower-numbered rod
					// of a close pair.
					savedRodsDelay.Sort((x, y) => x.rod.number.CompareTo(y.rod.number));

                    List<BRILELORFoundRod> rodsToRemove = new List<BRILELORFoundRod>();
        			if(withRods) {
			    		for (int i = 0; i < savedRodsDelay.Count; i++) {
			    			for (int j = i+1; j < savedRodsDelay.Count; j++) {
			    				var r1 = savedRodsDelay[i];
			    				var r2 = savedRodsDelay[j];
			    				// Of two rods with a touch point within maxApprox of each other,
			    				// the later one in sorted order is dropped.
			    				if(BRILELORUtils.IsCloserThan(r1.a, r2.a, maxApprox) ||
			    					BRILELORUtils.IsCloserThan(r1.a, r2.b, maxApprox) ||
			    					BRILELORUtils.IsCloserThan(r1.a, r2.c, maxApprox) ||
			    					BRILELORUtils.IsCloserThan(r1.b, r2.a, maxApprox) ||
			    					BRILELORUtils.IsCloserThan(r1.b, r2.b, maxApprox) ||
			    					BRILELORUtils.IsCloserThan(r1.b, r2.c, maxApprox) ||
			    					BRILELORUtils.IsCloserThan(r1.c, r2.a, maxApprox) ||
			    					BRILELORUtils.IsCloserThan(r1.c, r2.b, maxApprox) ||
			    					BRILELORUtils.IsCloserThan(r1.c, r2.c, maxApprox)
			    					) {
				    					rodsToRemove.Add(r2);
			    					}
			    			}
		    			}
	    				
					}
                    else {
			    		// In finger mode only the last entry, the highest number collected during
			    		// the delay, is kept; e.g. collected counts 1, 2 and 3 report only 3.
			    		for (int i = 0; i < savedRodsDelay.Count - 1; i++) {
				    			var r = savedRodsDelay[i];
		    					rodsToRemove.Add(r);
			    		}
					}
    				foreach (BRILELORFoundRod rodToRemove in rodsToRemove) {
    					savedRodsDelay.Remove(rodToRemove);
					}

                    OnRodsDetected(savedRodsDelay);
				
					waitingForDelay = false;
					savedRodsDelay = new List<BRILELORFoundRod>();

				}
				else if (waitingForDelay) {
					// During the delay each rod number is collected once, keeping its first
					// detection.
					foreach (BRILELORFoundRod foundRod in rodsFound) {
						if(!savedRodsDelay.Exists(fr=>fr.rod.number == foundRod.rod.number)) {
							savedRodsDelay.Add(foundRod);
						}
					}
				}
				else {
					// A rod is new if its number was absent from the previous frame's result; the
					// first new rod starts the delay.
					var newRods = new List<BRILELORFoundRod>();
					foreach (BRILELORFoundRod foundRod in rodsFound) {
						if(!prevRodsOnScreen.Exists(fr=>fr.rod.number == foundRod.rod.number)) {
							newRods.Add(foundRod);
						}
					}
					if(newRods.Count > 0) {
						savedRodsDelay.AddRange(newRods);
						waitingForDelay = true;
						endDelay = Time.realtimeSinceStartup + detectionDelay;
					}
				}
			}
			if (OnRodsRemoved != null) {
				// OnRodsRemoved is raised with null, not a list, and only once no touches remain;
				// any pending delayed detections are dropped and the wait ends.
				if (Input.touchCount == 0) {
					OnRodsRemoved(null);
					if(savedRodsDelay.Count > 0) {
						savedRodsDelay = new List<BRILELORFoundRod>();
						waitingForDelay = false;
					}
				}
			}
		}
		else if(forceUpdate) {
			// Keeps rodsOnScreen current for polling callers without raising events.
			_rodsOnScreen = FindRod();
		}
    }

    /// <summary>
    /// Lists the tracked rods of the newer pipeline, one per line.
    /// </summary>
    public override string ToString() {
        string s = string.Empty;
        if (currentRods == null) return s;   
        foreach(var r in currentRods) {
            s += r + "\n"; 
        }
        return s;
    }

    /// <summary>
    /// The toy is injected at the mouse position with emulatedToysAngle on the next processed
    /// frame.
    /// </summary>
    public void EmulateToy(int number) 
    {
          emulatedToy = number;
    }
        
    /// <summary>
    /// Same, but at the given position, used once.
    /// </summary>
    public void EmulateToy(int number, Vector2 position)
    {
        emulatedToy = number;
        emulatedToyPositionForced = true;
        emulatedToyForcedPosition = position;
    }

	//Gets called when the expected toy is detected
	public delegate void OnExpectedToyDetected(float screenDPIUsed);
	private OnExpectedToyDetected onExpectedToyDetected;
	/// <summary>
	/// Stays set after detection, so the expected-rod search and its callback repeat whenever that
	/// rod is found again.
	/// </summary>
	private int expectedToy = -1;

	//Expect the detection of a toy. Give a callback to get infos about him (screenDPIUsed) when detected
    public void ExpectToy(int number, OnExpectedToyDetected onExpectedToyDetected) {
        expectedToy = number;
		this.onExpectedToyDetected = onExpectedToyDetected;
    }
}
