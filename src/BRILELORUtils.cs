/*
 * Works out the screen's pixels per inch and the millimetre conversions built on it, plus small
 * vector and list helpers. InitDPI runs once per process: it starts from PlayerPrefs or
 * Screen.dpi, then reads a per-model JSON list, from the network or the bundled resource, and
 * persists the result. PIXELS_TO_MILLIMETERS and MILLIMETERS_TO_PIXELS read actualDPI on every
 * call, so later changes from UpdateDPIFromUnlockInfo or OverrideDPI apply at once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using SimpleJSON;

public static class BRILELORUtils
{
	public static string PPI_LIST_URL = "https://devices-data.example/devices-properties/devices-ppi_ANDROID.json";
	public const string PPI_LIST_RESOURCES_PATH = "devices-ppi_ANDROID";
	public const string DEVICE_PPI_KEY = "DevicePPI";
	public const string ENABLE_PHASE_CHECK_KEY = "EnablePhaseCheck";
	public const string APPROX_MULTIPLIER_KEY  = "ApproxMultiplier";
	public const string MODEL_NODE = "model";
	public const string DEVICE_PPI_NODE = "ppi";
	public const string ENABLE_PHASE_CHECK_NODE = "enablePhaseCheck";
	public const string APPROX_MULTIPLIER_NODE  = "approxMultiplier";
	/// <summary>
	/// Both variation limits are percentages of the largest DPI in UpdateDPIFromUnlockInfo, while
	/// MIN_OVERRIDE_DPI is a percentage of the larger of the current and averaged DPI.
	/// </summary>
	public const int MAX_ACCEPTED_DPI_VARIATION = 10; // in %
	public const int BEST_ACCEPTED_DPI_VARIATION = 5; // in %
	public const int MIN_OVERRIDE_DPI = 5; // in %
	
	/// <summary>
	/// NaN marks that InitDPI has not yet run in this process, and until then actualDPI and both
	/// conversion factors are NaN.
	/// </summary>
	private static float _actualDPI = float.NaN;
	private static float _approxMultiplier = 1f;
	/// <summary>
	/// -1 means unknown, 1 enabled and 0 disabled.
	/// </summary>
	private static int _enablePhaseCheck = -1;

	/// <summary>
	/// Scans every entry of the JSON array for a model equal to SystemInfo.deviceModel, so a later
	/// match overwrites an earlier one, and each output stays -1 when nothing is found. The
	/// invariant culture reads a dot decimal the same under any locale, and a malformed number or
	/// boolean throws.
	/// </summary>
	private static void GetInfoFromJsonList(string jsonList, out float ppi, out float approxMultiplier, out int enablePhaseCheck)
	{
		ppi = -1f;
		approxMultiplier = -1f;
		enablePhaseCheck = -1;

		JSONNode json = JSON.Parse(jsonList);
		
		for (int i = 0; i < json.Count; i++)
		{
			JSONNode model = json[i];
			
			if (model[MODEL_NODE].Value == SystemInfo.deviceModel)
			{
				string ppiStr = (string)model[DEVICE_PPI_NODE];
				if (!string.IsNullOrEmpty(ppiStr))
				{
					ppi = float.Parse(ppiStr, CultureInfo.InvariantCulture);
				}
				string approxMultStr = (string)model[APPROX_MULTIPLIER_NODE];
				if (!string.IsNullOrEmpty(approxMultStr))
				{
					approxMultiplier = float.Parse(approxMultStr, CultureInfo.InvariantCulture);
				}
				string enablePhaseCheckStr = (string)model[ENABLE_PHASE_CHECK_NODE];
				if (!string.IsNullOrEmpty(enablePhaseCheckStr))
				{
					enablePhaseCheck = bool.Parse(enablePhaseCheckStr) ? 1 : 0;
				}
			}
		}
	}

	public static IEnumerator InitDPI()
	{
		if (float.IsNaN(_actualDPI))
		{
			// Cached values are only a starting point, because the guard resets with each process
			// and the list is fetched again on every launch.
			_actualDPI           = PlayerPrefs.GetFloat(DEVICE_PPI_KEY, -1f);
			_approxMultiplier    = PlayerPrefs.GetFloat(APPROX_MULTIPLIER_KEY, 1f);
			_enablePhaseCheck    = PlayerPrefs.GetInt(ENABLE_PHASE_CHECK_KEY, -1);

			if (_actualDPI <= 0f)
			{
				// Screen.dpi can be 0 on some devices, which would make PIXELS_TO_MILLIMETERS
				// infinite; Android's default density, 160, stands in for it then.
				_actualDPI = Screen.dpi > 0f ? Screen.dpi : 160f;
			}

			float startTime = Time.realtimeSinceStartup;
			float timeout = 2f;

			WWW req = new WWW(PPI_LIST_URL);

			// Yields one frame at a time until the download finishes or two seconds of real time
			// pass.
			while ((float.IsNaN(timeout) || Time.realtimeSinceStartup <= startTime + timeout) && !req.isDone)
				yield return null;

			string jsonText;

			if (req.isDone && string.IsNullOrEmpty(req.error))
			{
				jsonText = req.text;
			}
			else
			{
				jsonText = Resources.Load<TextAsset>(PPI_LIST_RESOURCES_PATH).text;
			}
			// Releases the request, and stops its download when it was given up.
			req.Dispose();

			float dpiFound = -1f;
			float approxMultFound = -1f;
			int enablePhaseCheckFound = -1;

			GetInfoFromJsonList(jsonText, out dpiFound, out approxMultFound, out enablePhaseCheckFound);

			// Found values replace current ones only when positive, but the phase-check flag is
			// taken as found, so it becomes -1 for an unlisted device.
			if (dpiFound > 0f)
			{
				_actualDPI = dpiFound;
			}

			if (approxMultFound > 0f)
			{
				_approxMultiplier = approxMultFound;
			}

			_enablePhaseCheck = enablePhaseCheckFound;

			GASingleton.LogEvent("DeviceInfo", "InitDPI", SystemInfo.deviceModel + " ; Screen.dpi = " + Screen.dpi + " ; actualDPI = " + _actualDPI, (long)Mathf.Abs(_actualDPI - Screen.dpi));
			Debug.Log("_actualDPI: " + _actualDPI);
			Debug.Log("_approxMultiplier: " + _approxMultiplier);
			Debug.Log("_enablePhaseCheck: " + _enablePhaseCheck);

			PlayerPrefs.SetFloat(DEVICE_PPI_KEY, _actualDPI);
			PlayerPrefs.SetFloat(APPROX_MULTIPLIER_KEY, _approxMultiplier);
			PlayerPrefs.SetInt(ENABLE_PHASE_CHECK_KEY, _enablePhaseCheck);
		}
	}

	// Update the actualDPI from the DPIs found in the dpis OK levels
	public static void UpdateDPIFromUnlockInfo(float[] dpis)
	{
		// Example: dpis 300, 310 and 320 give a spread of 20, which is above 5% of 320 (16) but
		// below 10% (32), and an average of 310. With actualDPI 400 the gap of 90 is at least 5%
		// of 400 (20), so the DPI is overridden to 310.
		float maxDPI = Mathf.Max(dpis);
		float minDPI = Mathf.Min(dpis);
		float averageDPI = MathUtils.GetAverage(dpis);

		float difDPI = maxDPI - minDPI;
		
		bool varUnderBest = (difDPI < BEST_ACCEPTED_DPI_VARIATION * 0.01f * maxDPI);
		bool varUnderMax  = (difDPI < MAX_ACCEPTED_DPI_VARIATION * 0.01f * maxDPI);

		float differenceBetweenActualAndFoundDPI = Mathf.Abs(actualDPI - averageDPI);
		bool difOverMin = differenceBetweenActualAndFoundDPI >= MIN_OVERRIDE_DPI * 0.01f * Mathf.Max(actualDPI, averageDPI);

		LogDeviceUnlockInfo(varUnderBest, varUnderMax, difOverMin, Mathf.RoundToInt(averageDPI));

		if (varUnderMax)
		{
			// The average must also lie strictly between 70 and 700.
			if (difOverMin && averageDPI < 700 && averageDPI > 70)
			{
				OverrideDPI(averageDPI);
			}
		}
	}

	private static void LogDeviceUnlockInfo(bool varUnderBest, bool varUnderMax, bool difOverMin, int averageDPI)
	{
		string category = "DeviceInfo";
		string action   = SystemInfo.deviceModel;
		string label    = "var ";
		
		if (varUnderBest)
			label += "<= " + BEST_ACCEPTED_DPI_VARIATION + "%";
		else if (varUnderMax)
			label += "<= " + MAX_ACCEPTED_DPI_VARIATION + "%";
		else
			label += "> " + MAX_ACCEPTED_DPI_VARIATION + "%";

		label += " \t dif ";

		if (difOverMin)
			label += "> " + BEST_ACCEPTED_DPI_VARIATION + "%";
		else
			label += "<= " + BEST_ACCEPTED_DPI_VARIATION + "%";

		long value = averageDPI;

		GASingleton.LogEvent(category, action, label, value);
	}

	public static void OverrideDPI(float dpi)
	{
		_actualDPI = dpi;
		// Only the DPI key is persisted, so the next launch starts from it before the device list
		// is read.
		PlayerPrefs.SetFloat(DEVICE_PPI_KEY, dpi);
	}

	public static float actualDPI
	{
		get
		{
			return _actualDPI;
		}
	}

	public static float approxMultiplier
	{
		get
		{
			return _approxMultiplier;
		}
	}

	public static int enablePhaseCheck
	{
		get
		{
			return _enablePhaseCheck;
		}
	}

	public static float PIXELS_TO_MILLIMETERS
	{
		get
		{
			// 25.4 millimetres per inch, so at 160 DPI a pixel is 0.15875 mm.
			return 25.4f / actualDPI;
		}
	}

	public static float MILLIMETERS_TO_PIXELS
	{
		get
		{
			return actualDPI / 25.4f;
		}
	}

	public static float SignedAngle(Vector2 vector)
	{
		// Degrees from +x, from -180 to 180 and negative below the axis; y of exactly 0 counts as
		// positive, so (-1, 0) gives 180.
		return Vector2.Angle(Vector2.right, vector) * (vector.y >= 0f ? +1f : -1f);
	}

	public static Vector2 PolarToCartesian(float signedAngle, float magnitude)
	{
		return magnitude * new Vector2(Mathf.Cos(signedAngle), Mathf.Sin(signedAngle));
	}

	/// <summary>
	/// angle is in radians and positive counterclockwise, so (1, 0) rotated by π/2 gives about (0,
	/// 1).
	/// </summary>
	public static Vector2 Rotated(this Vector2 v, float angle)
	{
		float magnitude = v.magnitude;
		float signedAngleDeg = SignedAngle(v);
		float signedAngleRad = signedAngleDeg * Mathf.Deg2Rad;
		return PolarToCartesian(signedAngleRad + angle, magnitude);
	}

	public static Vector2 Swapped(this Vector2 v)
	{
		return new Vector2(v.y, v.x);
	}

    /// <summary>
    /// Each element with a later equal one is queued once per such position, and Remove drops the
    /// first occurrence, so the last copy survives: [a, b, a] becomes [b, a] and [a, a, a] becomes
    /// [a].
    /// </summary>
    public static void RemoveDuplicates<T>(this List<T> list)
    {
        List<T> duplicates = new List<T>();

        for (int i = 0; i < list.Count; i++)
        {
            for (int j = i + 1; j < list.Count; j++)
            {
                if (list[i].Equals(list[j]))
                {
                    duplicates.Add(list[i]);
                    break;
                }
            }
        }

        foreach (T elem in duplicates)
            list.Remove(elem);
    }

	/// <summary>
	/// maxDist is in millimetres, and the pixel distance is converted before the comparison.
	/// </summary>
	public static bool IsCloserThan(this Vector2 a, Vector2 b, float maxDist)
	{
		return ((a - b).magnitude * PIXELS_TO_MILLIMETERS) < maxDist;
	}
}
