using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// The toy letters a, e, i, o, u (rods 1..5) and the manager a scene holds for them.
public abstract class ToyLettersTest : EngineTest
{
    // Each rod's longest side as its own code lays it out (BRILELORFoundRod.CalculateAngle; rod 1 one
    // 32 mm hole shorter than rod 2), its short side 23.64 mm: p1 (0, 0), p2 (long, 23.64), p3 (0, 23.64).
    static readonly float[] longSide = { 20.64f, 52.64f, 84.64f, 116.64f, 108f };

    protected readonly List<List<BRILELORFoundRod>> detected = new List<List<BRILELORFoundRod>>();
    protected int removed;

    protected ToyLettersTest()
    {
        NewSession();
        BRILELORManager.OnUnlocked = null;
        // The PPI list is read from this machine; by default it is missing, so the bundled list is used.
        BRILELORUtils.PPI_LIST_URL = new System.Uri(Path.Combine(Path.GetTempPath(), "no-ppi-list.json")).AbsoluteUri;
    }

    /// The calibration is read once per launch; a new launch starts it over.
    protected static void NewSession()
    {
        var flags = BindingFlags.NonPublic | BindingFlags.Static;
        typeof(BRILELORUtils).GetField("_actualDPI", flags).SetValue(null, float.NaN);
        typeof(BRILELORUtils).GetField("_approxMultiplier", flags).SetValue(null, 1f);
        typeof(BRILELORUtils).GetField("_enablePhaseCheck", flags).SetValue(null, -1);
    }

    protected static BRILELORRod Rod(int n)
    {
        return new BRILELORRod { name = "aeiou".Substring(n - 1, 1), number = n, p1 = Vector2.zero, p2 = new Vector2(longSide[n - 1], 23.64f), p3 = new Vector2(0f, 23.64f) };
    }

    /// A manager as the scene holds it (rods 1..5), built as a scene load would and started.
    protected BRILELORManager Manager(bool singleton = true, bool newMethod = false, bool listen = true)
    {
        BRILELORManager manager = null;
        EngineHost.Build(() =>
        {
            manager = new GameObject(singleton ? "BRILELORManager" : "AlternateBRILELORManager").AddComponent<BRILELORManager>();
            manager.rods = Enumerable.Range(1, 5).Select(Rod).ToList();
            manager.useNewMethod = newMethod;
            typeof(BRILELORManager).GetField("singleton", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(manager, singleton);
        });
        if (listen)
        {
            manager.OnRodsDetected += found => detected.Add(found);
            manager.OnRodsRemoved += gone => removed++;
        }
        EngineHost.Step();
        return manager;
    }

    /// The screen points where a rod's contacts touch when it lies with p1 at `at` (mm), at this dpi.
    protected static Vector2[] Place(BRILELORRod rod, Vector2 at, float dpi = 0f)
    {
        float pixelsPerMm = (dpi > 0f ? dpi : Screen.dpi) / 25.4f;
        return new[] { rod.p1, rod.p2, rod.p3 }.Select(p => (at + p) * pixelsPerMm).ToArray();
    }

    protected static void Down(int firstFinger, params Vector2[] points)
    {
        for (int i = 0; i < points.Length; i++) EngineHost.TouchDown(firstFinger + i, points[i]);
    }

    protected static void Up(params int[] fingers)
    {
        foreach (int f in fingers) EngineHost.TouchUp(f);
    }

    protected static string Names(List<BRILELORFoundRod> found)
    {
        return string.Concat(found.Select(f => f.rod.name));
    }
}
