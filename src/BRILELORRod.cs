using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class BRILELORRod
{
	/// <summary>
	/// Only the enum is declared here; nothing in this class reads centerPlacement.
	/// </summary>
	public enum CenterPlacement
	{
		CenterOfAllPoints,
		CenterOfFurthestTwoPoints,
	}

	public string    name;
	public KeyCode[] simulationKeys;
	public Vector2   p1;
	public Vector2   p2;
	public Vector2   p3;
	public int       number;
	public bool      twoTouchPoints;
	public CenterPlacement centerPlacement;

	public BRILELORManager manager { get; private set; }

	public BRILELORRod()
	{}

	public BRILELORRod(int number)
	{
		this.number = number;
		this.name   = number.ToString();
	}

	public float dMax { get; private set; } // maximum distance
	public float dMed { get; private set; } // median distance
	public float dMin { get; private set; } // minimum distance

	public float d12  { get; private set; } // distance between p1 and p2
	public float d23  { get; private set; } // distance between p2 and p3
	public float d31  { get; private set; } // distance between p3 and p1

	public float a123 { get; private set; } // angle between d12 and d23
	public float a231 { get; private set; } // angle between d23 and d31
	public float a312 { get; private set; } // angle between d31 and d12

	public float size
	{
		get
		{
			// Example: rod number 3 has size 96.
			return 32f * number;
		}
	}

	#region Init

	/// <summary>
	/// Must run before any FindRodFromTouches call: the three-touch matchers read manager, which
	/// stays null until set here.
	/// </summary>
	public void Init(BRILELORManager manager)
	{
		d12 = (p1 - p2).magnitude;
		d23 = (p2 - p3).magnitude;
		d31 = (p3 - p1).magnitude;

		dMax = Mathf.Max(d12, d23, d31);
		dMin = Mathf.Min(d12, d23, d31);
		// The median of the three sides; with ties (two equal sides) it equals the tied value.
		dMed = Mathf.Max(Mathf.Min(d12, d23), Mathf.Min(Mathf.Max(d12, d23), d31));

		// Interior angles in degrees from the unit-vector dot product; a zero-length side
		// normalises to zero and gives 90.
		a123 = Mathf.Acos( Vector3.Dot((p1 - p2).normalized, (p3 - p2).normalized) ) * Mathf.Rad2Deg;
		a231 = Mathf.Acos( Vector3.Dot((p2 - p3).normalized, (p1 - p3).normalized) ) * Mathf.Rad2Deg;
		a312 = Mathf.Acos( Vector3.Dot((p3 - p1).normalized, (p2 - p1).normalized) ) * Mathf.Rad2Deg;

		this.manager = manager;
	}

	public override string ToString()
	{
		return string.Format("[BRILELORRod: name={0}]", name);
	}

	#endregion

	#region Match touches

	private string GetTouchString(Touch touch)
	{
		return string.Format("[Touch {0} ; {1} ; {2}]", touch.fingerId, touch.phase, touch.position);
	}

	// find a rod which could be fit the given touches
	public BRILELORPossibleRod FindRodFromTouches(Touch touchA, Touch touchB)
	{
		// Rejects a pair only when no touch has just begun, so an existing rod is not matched
		// again on every frame.
		if (touchA.phase != TouchPhase.Began && touchB.phase != TouchPhase.Began)
			return null;

		Vector2 a = touchA.position;
		Vector2 b = touchB.position;

		// dAB is in millimetres; comparing it against dMax assumes p1..p3 are in millimetres too.
		float dAB = (a - b).magnitude * BRILELORUtils.PIXELS_TO_MILLIMETERS;

		float absMaxErr = Mathf.Abs(dAB - dMax);

		// Two-point rods are matched only on the longest side, against BRILELORManager.instance rather
		// than the manager stored by Init.
		if (absMaxErr < BRILELORManager.instance.maxApprox)
		{
			return new BRILELORPossibleRod(new BRILELORFoundRod(this, a, b, Vector2.zero, dAB, 0f, 0f, touchA.fingerId, touchB.fingerId, -1), absMaxErr);
		}

		return null;
	}

	// find a rod which could be fit the given touches
	public BRILELORPossibleRod FindRodFromTouches(Touch touchA, Touch touchB, Touch touchC)
	{
		if (touchA.phase != TouchPhase.Began && touchB.phase != TouchPhase.Began && touchC.phase != TouchPhase.Began)
			return null;

		Vector2 a = touchA.position;
		Vector2 b = touchB.position;
		Vector2 c = touchC.position;

		float d12, d23, d31;
		d12 = (a - b).magnitude * BRILELORUtils.PIXELS_TO_MILLIMETERS;
		d23 = (b - c).magnitude * BRILELORUtils.PIXELS_TO_MILLIMETERS;
		d31 = (c - a).magnitude * BRILELORUtils.PIXELS_TO_MILLIMETERS;

		float dMax, dMin, dMed;
		dMax = Mathf.Max(d12, d23, d31);
		dMin = Mathf.Min(d12, d23, d31);
		// Sorting sides by length makes the match independent of which finger lands on which rod
		// corner.
		dMed = Mathf.Max(Mathf.Min(d12, d23), Mathf.Min(Mathf.Max(d12, d23), d31));

		float absMaxErr = Mathf.Abs(dMax - this.dMax);
		float absMinErr = Mathf.Abs(dMin - this.dMin);
		float absMedErr = Mathf.Abs(dMed - this.dMed);

		if (absMaxErr < manager.maxApprox && absMinErr < manager.maxApprox && absMedErr < manager.maxApprox)
		{
			// Example: errors 0.3, 0.6, 0.9 mm give a margin of 0.6.
			float averageAbsErr = (absMaxErr + absMinErr + absMedErr) / 3f;

			return new BRILELORPossibleRod(new BRILELORFoundRod(this, a, b, c, d12, d23, d31, touchA.fingerId, touchB.fingerId, touchC.fingerId), averageAbsErr);
		}

		return null;
	}

	// find a rod which could be fit the given touches using linear transformation
	public BRILELORPossibleRod FindExpectedRodFromTouches(Touch touchA, Touch touchB, out float dpiUsed)
	{
		dpiUsed = 0f;

		if (touchA.phase != TouchPhase.Began && touchB.phase != TouchPhase.Began)
			return null;

		Vector2 a = touchA.position;
		Vector2 b = touchB.position;

		// Raw pixel distance, so the ratio below is millimetres per pixel.
		float dAB = (a - b).magnitude;

		// linear transformation
		float potentialPixToMillimeter = dMax / dAB;
		// Example: a 50.8 mm side 200 pixels long gives 0.254 mm per pixel, so a dpiUsed of 100.
		dpiUsed = 25.4f / potentialPixToMillimeter;

		dAB *= potentialPixToMillimeter;

		float absMaxErr = Mathf.Abs(dAB - dMax);

		if (absMaxErr < BRILELORManager.instance.maxApprox)
		{
			return new BRILELORPossibleRod(new BRILELORFoundRod(this, a, b, Vector2.zero, dAB, 0f, 0f, touchA.fingerId, touchB.fingerId, -1), absMaxErr);
		}

		return null;
	}

	// find a rod which could be fit the given touches using linear transformation
	public BRILELORPossibleRod FindExpectedRodFromTouches(Touch touchA, Touch touchB, Touch touchC, out float dpiUsed)
	{
		dpiUsed = 0f;

		if (touchA.phase != TouchPhase.Began && touchB.phase != TouchPhase.Began && touchC.phase != TouchPhase.Began)
			return null;

		Vector2 a = touchA.position;
		Vector2 b = touchB.position;
		Vector2 c = touchC.position;

		float d12, d23, d31;
		// Raw pixel distances here, as in the two-touch overload, so the averaged ratio is
		// millimetres per pixel directly.
		d12 = (a - b).magnitude;
		d23 = (b - c).magnitude;
		d31 = (c - a).magnitude;

		float dMax, dMin, dMed;
		dMax = Mathf.Max(d12, d23, d31);
		dMin = Mathf.Min(d12, d23, d31);
		dMed = Mathf.Max(Mathf.Min(d12, d23), Mathf.Min(Mathf.Max(d12, d23), d31));

		// linear transformation
		float potentialPixToMillimeter = (this.dMax / dMax + this.dMin / dMin + this.dMed / dMed) / 3f;
		dpiUsed = 25.4f / potentialPixToMillimeter;

		dMax *= potentialPixToMillimeter;
		dMin *= potentialPixToMillimeter;
		dMed *= potentialPixToMillimeter;

		float absMaxErr = Mathf.Abs(dMax - this.dMax);
		float absMinErr = Mathf.Abs(dMin - this.dMin);
		float absMedErr = Mathf.Abs(dMed - this.dMed);

		if (absMaxErr < manager.maxApprox && absMinErr < manager.maxApprox && absMedErr < manager.maxApprox)
		{
			Debug.Log(string.Format("Rod {0} -> potentialPixToMillimeter : {1} ; DPIUsed : {2}", number, potentialPixToMillimeter, dpiUsed));

			float averageAbsErr = (absMaxErr + absMinErr + absMedErr) / 3f;

			return new BRILELORPossibleRod(new BRILELORFoundRod(this, a, b, c, d12, d23, d31, touchA.fingerId, touchB.fingerId, touchC.fingerId), averageAbsErr);
		}

		return null;
	}

	/// <summary>
	/// Returns the first fitting combination, not the best; callers wanting the lowest margin must
	/// compare rods themselves.
	/// </summary>
	public BRILELORPossibleRod FindRodFromTouches(List<Touch> availableTouches)
	{
		if (twoTouchPoints)
		{
			foreach (Duple<Touch> touchDuple in Duple<Touch>.Combinations(availableTouches))
			{
				BRILELORPossibleRod possibleRod = FindRodFromTouches(touchDuple.a, touchDuple.b);

				if (possibleRod != null)
					return possibleRod;
			}
		}
		else
		{
			foreach (Tuple<Touch> touchTriple in Tuple<Touch>.Combinations(availableTouches))
			{
				BRILELORPossibleRod possibleRod = FindRodFromTouches(touchTriple.a, touchTriple.b, touchTriple.c);

				if (possibleRod != null)
					return possibleRod;
			}
		}

		return null;
	}

	public BRILELORPossibleRod FindExpectedRodFromTouches(List<Touch> availableTouches, out float dpiUsed)
	{
		// Left at the value from the last combination tried, which is zero when none are tried.
		dpiUsed = 0f;

		if (twoTouchPoints)
		{
			foreach (Duple<Touch> touchDuple in Duple<Touch>.Combinations(availableTouches))
			{
				BRILELORPossibleRod possibleRod = FindExpectedRodFromTouches(touchDuple.a, touchDuple.b, out dpiUsed);

				if (possibleRod != null)
					return possibleRod;
			}
		}
		else
		{
			foreach (Tuple<Touch> touchTriple in Tuple<Touch>.Combinations(availableTouches))
			{
				BRILELORPossibleRod possibleRod = FindExpectedRodFromTouches(touchTriple.a, touchTriple.b, touchTriple.c, out dpiUsed);
				
				if (possibleRod != null)
					return possibleRod;
			}
		}

		return null;
	}

	#endregion
}
