/*
 * Checks the three singleton bases through one empty subclass each: a scene-bound one, one that
 * survives scene loads, and one made from a Resources prefab on first use. Each built scene gets a
 * SceneSingleton named after it, and only "first" adds a KeptSingleton. Loading "second" and
 * destroying the prefab instance then shows which instance each base returns.
 */
using UnityEngine;
using Xunit;

public class SceneSingleton : MonoSingleton<SceneSingleton> { }
public class KeptSingleton : PersistentMonoSingleton<KeptSingleton> { }
public class PrefabSingleton : ResourcePrefabMonoSingleton<PrefabSingleton> { }

/// The singleton bases: found, kept across scene loads, or made from their Resources prefab.
public class ComponentsSingletonTests : EngineTest
{
    [Fact]
    public void SingletonsAreFoundKeptAndMadeOnce()
    {
        EngineHost.BuildList.AddRange(new[] { "first", "second" });
        EngineHost.SceneBuilder = name => { new GameObject(name).AddComponent<SceneSingleton>(); if (name == "first") new GameObject("kept").AddComponent<KeptSingleton>(); };
        var prefab = new GameObject("PrefabSingleton");
        prefab.AddComponent<PrefabSingleton>();
        // Registered under the class name, the path the prefab base is expected to load from.
        EngineHost.RegisterResource("PrefabSingleton", prefab);
        EngineHost.StartPlayer();

        SceneSingleton first = SceneSingleton.instance;
        Assert.Equal("first", first.name);
        PrefabSingleton made = PrefabSingleton.instance;
        Assert.Same(made, PrefabSingleton.instance);
        Assert.Single(Object.FindObjectsOfType<PrefabSingleton>());
        KeptSingleton kept = KeptSingleton.instance;

        Application.LoadLevel("second");
        EngineHost.Step();
        Assert.True(first == null);
        Assert.Equal("second", SceneSingleton.instance.name);
        Assert.Same(kept, KeptSingleton.instance);
        Assert.Same(made, PrefabSingleton.instance);
        // Once its object is destroyed, the next access makes a fresh instance from the prefab.
        Object.Destroy(made.gameObject);
        EngineHost.Step();
        Assert.NotNull(PrefabSingleton.instance);
    }
}
