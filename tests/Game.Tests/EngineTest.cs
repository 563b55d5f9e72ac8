using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// Each test starts from an empty player: no objects, no stored preferences, time at zero.
public abstract class EngineTest
{
    protected EngineTest()
    {
        EngineHost.Output = null;
        EngineHost.Reset();
    }

    protected static bool Printed(string fragment) { return EngineHost.Printed.Any(l => l.Contains(fragment)); }
}
