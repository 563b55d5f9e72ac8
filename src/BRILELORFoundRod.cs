/*
 * Tracks one rod found on the screen and follows it over later calls. Constructors take three
 * corner points, a list of hole positions or a screen position, and CalculateOrderDistances ranks
 * the three side lengths to label the corners. The center, angle and hole positions are worked out
 * from those labels on first read and then cached. Each Update call resets phase to Stationary. In
 * toy mode it rebinds missing fingers, moves corners with moved fingers and recomputes the cached
 * values; otherwise it moves holes with their own fingers and ends the rod when the touch count
 * differs from rod.number.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class BRILELORFoundRod
{
    /// <summary>
    /// Distances are taken as given and are not checked against the points, so the corner labelling
    /// trusts the caller's values.
    /// </summary>
    public BRILELORFoundRod(BRILELORRod rod, Vector2 a, Vector2 b, Vector2 c, float dab, float dbc, float dca) {
        this.rod = rod;
        this.a = a; this.b = b; this.c = c;
        this.dab = dab; this.dbc = dbc; this.dca = dca;
        CalculateOrderDistances();
        phase = TouchPhase.Began;
    }
    public BRILELORFoundRod(BRILELORRod rod, Vector2 a, Vector2 b, Vector2 c) {
        this.rod = rod;
        this.a = a; this.b = b; this.c = c;
        // Side lengths are converted from pixel distance with PIXELS_TO_MILLIMETERS, while a, b
        // and c stay in screen pixels.
        dab = (a - b).magnitude * BRILELORUtils.PIXELS_TO_MILLIMETERS;
        dbc = (b - c).magnitude * BRILELORUtils.PIXELS_TO_MILLIMETERS;
        dca = (c - a).magnitude * BRILELORUtils.PIXELS_TO_MILLIMETERS;
        CalculateOrderDistances();
        phase = TouchPhase.Began;
    }
    public BRILELORFoundRod(BRILELORRod rod, Vector2 a, Vector2 b, Vector2 c,
                       int aFingerId, int bFingerId, int cFingerId) {
        this.rod = rod;
        this.a = a; this.b = b; this.c = c;
        dab = (a - b).magnitude * BRILELORUtils.PIXELS_TO_MILLIMETERS;
        dbc = (b - c).magnitude * BRILELORUtils.PIXELS_TO_MILLIMETERS;
        dca = (c - a).magnitude * BRILELORUtils.PIXELS_TO_MILLIMETERS;
        this.aFingerId = aFingerId; this.bFingerId = bFingerId; this.cFingerId = cFingerId;
        CalculateOrderDistances();
        phase = TouchPhase.Began;
    }
    public BRILELORFoundRod(BRILELORRod rod, Vector2 a, Vector2 b, Vector2 c, float dab, float dbc, float dca,
                       int aFingerId, int bFingerId, int cFingerId) {
        this.rod = rod;
        this.a = a; this.b = b; this.c = c;
        this.dab = dab; this.dbc = dbc; this.dca = dca;
        this.aFingerId = aFingerId; this.bFingerId = bFingerId; this.cFingerId = cFingerId;
        CalculateOrderDistances();
        phase = TouchPhase.Began;
    }
    /// <summary>
    /// The corners and distances stay at their defaults, so the given hole list is kept as it is.
    /// It is only replaced if the toy-mode path of Update recomputes it.
    /// </summary>
    public BRILELORFoundRod(BRILELORRod rod, List<Vector2> holesPositions, List<int> holesFingerIds = null) {
        this.rod = rod;
        this._holesPositions = holesPositions;
        this._holesFingerIds = holesFingerIds;
        phase = TouchPhase.Began;
    }

    public BRILELORFoundRod(BRILELORRod rod, Vector2 relativePosition, float angle)
    {
        this.rod = rod;
        // relativePosition is a fraction of the screen size, e.g. (0.5, 0.25) on a 1920x1080
        // screen gives (960, 270).
        this._center = new Vector2(Screen.width * relativePosition.x, Screen.height * relativePosition.y);
        this._angle = angle;
        phase = TouchPhase.Began;
    }

    public BRILELORFoundRod(BRILELORRod rod)
    {
        this.rod = rod;
        this._center = new Vector2(Screen.width * 0.5f, Screen.height * 0.5f);
        phase = TouchPhase.Began;
    }

    public BRILELORRod rod { get; private set; }

    /// <summary>
    /// Computed on first read from center and angle, then cached until Update replaces it.
    /// </summary>
    public List<Vector2> holesPositions {
        get {
            if (_holesPositions == null) {
                _holesPositions = CalculateHolesPositions();
            }
            return _holesPositions;
        }
    }
    private List<Vector2> _holesPositions;
    public List<int> holesFingerIds {
        get {
            return _holesFingerIds;
        }
    }
    private List<int> _holesFingerIds;
    public float angle {
        get {
            // NaN marks "not yet computed", so the angle is worked out once and reused.
            if (float.IsNaN(_angle)) _angle = CalculateAngle();
            return _angle;
        }
    }
    private float _angle = float.NaN;
    public Vector2 center
    {
        get
        {
            // Vector2.zero marks "not yet computed", so a center that really is (0, 0) is
            // recalculated on every read.
            if (_center == Vector2.zero) _center = CalculateCenter();
            return _center;
        }
    }
    private Vector2 _center = Vector2.zero;

    private float dab, dbc, dca;
    private float dmax, dmin, dmed;
    private Vector2 pMinMed, pMedMax, pMaxMin;

    /// <summary>
    /// -1 means no touch is bound to that corner; LookForMissingTouches and UpdateTouch set and
    /// clear these.
    /// </summary>
    public int aFingerId = -1, bFingerId = -1, cFingerId = -1;
    public List<int> fingerIds {
        get {
            // Only bound ids are kept, e.g. a=3, b=-1, c=7 gives {3, 7}.
            return new List<int>() { aFingerId, bFingerId, cFingerId }.FindAll(i => (i >= 0));
        }
    }

    public Vector2 a { get; private set; }

    public Vector2 b { get; private set; }

    public Vector2 c { get; private set; }

    public TouchPhase phase { get; private set; }

    /// <summary>
    /// Must run after the distances or points change, because CalculateAngle and CalculateCenter
    /// read pMedMax and pMaxMin.
    /// </summary>
    private void CalculateOrderDistances() {
        dmax = Mathf.Max(dab, dbc, dca);
        dmin = Mathf.Min(dab, dbc, dca);
        // The median of the three distances; with ties (e.g. 5, 5, 8) it is the tied value (5).
        dmed = Mathf.Max(Mathf.Min(dab, dbc), Mathf.Min(Mathf.Max(dab, dbc), dca));

        // Names each point by the two sides meeting at it, e.g. dab smallest and dbc middle puts b
        // between the shortest and middle sides; with tied distances the first matching branch wins.
        if (dab == dmin && dbc == dmed) {
            pMinMed = b;
            pMedMax = c;
            pMaxMin = a;
        }
        else if (dab == dmin && dca == dmed) {
            pMinMed = a;
            pMedMax = c;
            pMaxMin = b;
        }
        else if (dbc == dmin && dab == dmed) {
            pMinMed = b;
            pMedMax = a;
            pMaxMin = c;
        }
        else if (dbc == dmin && dca == dmed) {
            pMinMed = c;
            pMedMax = a;
            pMaxMin = b;
        }
        else if (dca == dmin && dab == dmed) {
            pMinMed = a;
            pMedMax = b;
            pMaxMin = c;
        }
        else {
            pMinMed = c;
            pMedMax = b;
            pMaxMin = a;
        }
    }

    /// <summary>
    /// Takes the direction of the longest side, from pMaxMin to pMedMax, and subtracts the
    /// direction of a fixed vector chosen by rod.number. The result is zero when that side lies
    /// along the vector, and rod number 1 or any unlisted number gives 0. CalculateHolesPositions
    /// treats the result as degrees.
    /// </summary>
    private float CalculateAngle() {
        if (rod.number == 1) {
            return 0;
        }
        else if (rod.number == 2) {
            return BRILELORUtils.SignedAngle(pMedMax - pMaxMin) - BRILELORUtils.SignedAngle(new Vector2(52.64f, 23.64f));
        }
        else if (rod.number == 3) {
            return BRILELORUtils.SignedAngle(pMedMax - pMaxMin) - BRILELORUtils.SignedAngle(new Vector2(84.64f, 23.64f));
        }
        else if (rod.number == 4) {
            return BRILELORUtils.SignedAngle(pMedMax - pMaxMin) - BRILELORUtils.SignedAngle(new Vector2(116.64f, 23.64f));
        }
        else if (rod.number == 5) {
            return BRILELORUtils.SignedAngle(pMedMax - pMaxMin) - BRILELORUtils.SignedAngle(new Vector2(108.0f, 23.64f));
        }
        else 
            return 0;
    }

    private Vector2 CalculateCenter() {
        if (rod.centerPlacement == BRILELORRod.CenterPlacement.CenterOfAllPoints) {
            return (a + b + c) / 3;
        }
        else {
            // pMedMax and pMaxMin both lie on the longest side, so this is that side's midpoint.
            return (pMedMax + pMaxMin) / 2;
        }
    }

    /// <summary>
    /// Places rod.number holes evenly along the angle direction, symmetric about center. Offsets
    /// are (i - (n-1)/2) steps: n=3 gives -1, 0, 1 and n=4 gives -1.5, -0.5, 0.5, 1.5. Each step is
    /// a fixed spacing divided by PIXELS_TO_MILLIMETERS. A rod.number of 0 or less gives an empty
    /// list.
    /// </summary>
    private List<Vector2> CalculateHolesPositions() {
        List<Vector2> holesPositions = new List<Vector2>();
        for (int i = 0; i < rod.number; i++)
        {
            Vector2 unitVector = new Vector2(Mathf.Cos(Mathf.Deg2Rad * angle), Mathf.Sin(Mathf.Deg2Rad * angle)).normalized;
            float modulus = (32f / BRILELORUtils.PIXELS_TO_MILLIMETERS) *
                (i - ((float)rod.number - 1) / 2);

            holesPositions.Add(center + unitVector * modulus);
        }
        return holesPositions;
    }

    /// <summary>
    /// The finger id is passed by ref so an ended, canceled or vanished finger is unbound for later
    /// calls, while its corner keeps its last position. A Stationary touch leaves the position
    /// unchanged, and a Moved touch marks the whole rod as Moved.
    /// </summary>
    private Vector2 UpdateTouch(ref int fingerId, Vector2 currentPos) {
        Vector2 output = currentPos;
        if (fingerId >= 0)
        {
            try
            {
                Touch touch = InputUtils.GetTouchFromFingerId(fingerId);
                if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
                {
                    fingerId = -1;
                }
                else if (touch.phase == TouchPhase.Moved)
                {
                    output = touch.position;
                    phase = TouchPhase.Moved;
                }
            }
            catch (System.InvalidOperationException)
            {
                Debug.LogWarning("Finger with Id: " + fingerId + ", from toy " + rod + " disappeared suddenly.");
                fingerId = -1;
            }
        }
        return output;
    }

    /// <summary>
    /// Unlike UpdateTouch, this takes the id by value and never clears it, so an ended hole finger
    /// just leaves that hole where it was.
    /// </summary>
    private Vector2 UpdateHoleTouch(int fingerId, Vector2 currentPos)
    {
        Vector2 output = currentPos;
        if (fingerId >= 0)
        {
            try {
                Touch touch = InputUtils.GetTouchFromFingerId(fingerId);
                if(touch.phase == TouchPhase.Moved) {
                    output = touch.position;
                    phase = TouchPhase.Moved;
                }
            }
            catch (System.InvalidOperationException) {
                Debug.LogWarning("Finger with Id: " + fingerId + ", for hole from toy " + rod + " disappeared suddenly.");
            }
        }
        return output;
    }


    /// <summary>
    /// Fills only the unbound corners. It tries each pick from
    /// availableTouches.Combinations(missingTouches), feeding picked touches into the empty slots
    /// in a, b, c order via j. The first pick that FindRodFromTouches accepts supplies all three
    /// finger ids. For example, with a bound and b, c free, each pick's first touch goes to b and
    /// its second to c.
    /// </summary>
    private void LookForMissingTouches(List<Touch> availableTouches) {
        int missingTouches = 0;
        if (aFingerId < 0) {
            ++missingTouches;
        }
        if (bFingerId < 0) {
            ++missingTouches;
        }
        if (cFingerId < 0) {
            ++missingTouches;
        }

        if (missingTouches == 0) {
            return;
        }

        List<List<Touch>> pickList = availableTouches.Combinations(missingTouches);
        try {
            foreach (List<Touch> pick in pickList) {
                int j = 0;
                BRILELORPossibleRod possibleRod = rod.FindRodFromTouches(
                    (aFingerId >= 0) ? InputUtils.GetTouchFromFingerId(aFingerId) : pick[j++],
                    (bFingerId >= 0) ? InputUtils.GetTouchFromFingerId(bFingerId) : pick[j++],
                    (cFingerId >= 0) ? InputUtils.GetTouchFromFingerId(cFingerId) : pick[j++]);

                if (possibleRod != null) {
                    aFingerId = possibleRod.foundRod.aFingerId;
                    bFingerId = possibleRod.foundRod.bFingerId;
                    cFingerId = possibleRod.foundRod.cFingerId;
                    phase = TouchPhase.Moved;
                    return;
                }
            }
        }
        catch (System.InvalidOperationException) {
            // An assigned finger disappeared suddenly; UpdateTouch clears it just after.
        }
    }

    public void Update(List<Touch> availableTouches) {
        // Reset first so that only this call's steps can raise it to Moved or Ended.
        phase = TouchPhase.Stationary;

        // A rod follows the play mode of the detection that found it; a finger rod has none.
        if (rod.manager != null && rod.manager.toyMode)
        {
            LookForMissingTouches(availableTouches);

            a = UpdateTouch(ref aFingerId, a);
            b = UpdateTouch(ref bFingerId, b);
            c = UpdateTouch(ref cFingerId, c);
            // The rod ends only when all three corners have lost their fingers; one remaining
            // finger keeps it alive.
            if (aFingerId < 0 && bFingerId < 0 && cFingerId < 0) {
                phase = TouchPhase.Ended;
            }
            else if (phase == TouchPhase.Moved) {
                // The order matters: the labels feed the center and angle, and the holes read
                // both.
                CalculateOrderDistances();
                _center = CalculateCenter();
                _angle = CalculateAngle();
                _holesPositions = CalculateHolesPositions();
            }
        }
        else
        {
            // For example, rod.number 3 with 4 touches on screen ends the rod at once.
            if (rod.number != Input.touchCount)
            {
                phase = TouchPhase.Ended;
            }
            else
            {
                // _holesFingerIds is indexed in step with the hole list, so it must be non-null
                // and at least as long.
                for (int i = 0; i < holesPositions.Count; i++)
                {
                    _holesPositions[i] = UpdateHoleTouch(_holesFingerIds[i], _holesPositions[i]);
                }
            }
        }
    }

    /// <summary>
    /// Matches the same rod with the same three points in any of the six orderings, so a rod found
    /// again with its corners relabelled still counts as equal.
    /// </summary>
    public override bool Equals(System.Object obj) {
        if (obj == null) {
            return false;
        }

        BRILELORFoundRod p = obj as BRILELORFoundRod;
        if ((System.Object)p == null) {
            return false;
        }

        return (rod == p.rod) &&
                ((a == p.a && b == p.b && c == p.c) ||
                (a == p.b && b == p.c && c == p.a) ||
                (a == p.c && b == p.a && c == p.b) ||
                (a == p.a && b == p.c && c == p.b) ||
                (a == p.c && b == p.b && c == p.a) ||
                (a == p.b && b == p.a && c == p.c));
    }

    public override string ToString()
    {
        // Reading holesPositions, angle and center here triggers and caches their lazy
        // calculation.
        return string.Format("[BRILELORFoundRod: rod={0}, holesPositions={1}, angle={2}, center={3}, fingerIds={4}, holesfingerIds={5}, a={6}, b={7}, c={8}, phase={9}]", rod, holesPositionsString, angle, center, fingerIdsString, CollectionUtils.ListToString(holesFingerIds), a, b, c, phase);
    }

    /// <summary>
    /// Formats as "{ p1 ; p2 }"; an empty list gives "{  }".
    /// </summary>
    private string holesPositionsString {
        get {
            string str = "{ ";
            for (int i = 0; i < holesPositions.Count; i++) {
                Vector2 holePos = holesPositions[i];
                str += holePos;
                if (i < holesPositions.Count - 1) {
                    str += " ; ";
                }
            }
            str += " }";
            return str;
        }
    }

    /// <summary>
    /// Lists only bound finger ids, in the same format as holesPositionsString.
    /// </summary>
    private string fingerIdsString {
        get {
            List<int> fingerIds = this.fingerIds;
            string str = "{ ";
            for (int i = 0; i < fingerIds.Count; i++) {
                int fingerId = fingerIds[i];
                str += fingerId;
                if (i < fingerIds.Count - 1) {
                    str += " ; ";
                }
            }
            str += " }";
            return str;
        }
    }
}
