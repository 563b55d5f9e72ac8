/*
 * Builds a small world scene for each test (camera, five-rod manager, input manager, quit button,
 * submarine layer object and three toy emulators) and drives it with EngineHost mouse and touch
 * events to check game-type changes, the quit button, the submarine exit hold and toy
 * highlighting. The constructor hooks OnGameStateChanged after Build but before the first Step, so
 * the changes list holds every reported game type from then on. Left counts log lines equal to
 * "leaveGame", which the exit tests use as their outcome.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// The world scene's input pieces: the input manager, the quit button, three toy emulators and the submarine.
public class SideGamesInputTests : EngineTest
{
    InputManager input;
    ToyEmulator toyA, toyE, toyI;
    /// <summary>
    /// Each eGAMETYPE passed to OnGameStateChanged, in the order it was raised.
    /// </summary>
    readonly List<InputManager.eGAMETYPE> changes = new List<InputManager.eGAMETYPE>();
    // World (x, y) → screen pixels for the default 2048×1536 screen and a size-5 camera at the origin.
    static Vector2 Screen(float x, float y) { return new Vector2(1024 + x * 153.6f, 768 + y * 153.6f); }

    /// <summary>
    /// Gives every placed object a BoxCollider and a SpriteRenderer; Tint reads the renderer's
    /// color for the toys.
    /// </summary>
    static GameObject Thing(string name, float x, float y)
    {
        var go = new GameObject(name);
        go.transform.position = new Vector3(x, y, 0);
        go.AddComponent<BoxCollider>();
        go.AddComponent<SpriteRenderer>();
        return go;
    }

    /// <summary>
    /// Toys sit on the row y = -3 at x -4, -2 and 2, so Screen(-2, -3) = (716.8, 307.2) lands on
    /// toy E; the hilight starts inactive so a test can see it switch on.
    /// </summary>
    ToyEmulator Toy(VowelsConstants.VowelToy vowel, float x)
    {
        var toy = Thing("Toy" + vowel, x, -3).AddComponent<ToyEmulator>();
        toy.eVowel = vowel;
        toy.hilight = new GameObject("Hilight" + vowel);
        toy.hilight.SetActive(false);
        return toy;
    }

    public SideGamesInputTests()
    {
        // inputEnabled is static, so each test sets it back to true before building.
        InputManager.inputEnabled = true;
        EngineHost.RegisterResource(BRILELORUtils.PPI_LIST_RESOURCES_PATH, new TextAsset("[]"));
        EngineHost.Build(() =>
        {
            var cam = new GameObject("Main Camera").AddComponent<Camera>();
            cam.tag = "MainCamera";
            cam.transform.position = new Vector3(0, 0, -10);
            var rods = new GameObject("BRILELOR").AddComponent<BRILELORManager>();
            rods.rods = new List<BRILELORRod>();
            for (int i = 1; i <= 5; i++) rods.rods.Add(new BRILELORRod(i));
            input = new GameObject("InputManager").AddComponent<InputManager>();
            Thing("Quit", 4, 3).AddComponent<QuitGameButton>();
            Thing("Submarine", 0, 0).layer = LayerMask.NameToLayer("Submarine");
            toyA = Toy(VowelsConstants.VowelToy.A, -4);
            toyE = Toy(VowelsConstants.VowelToy.E, -2);
            toyI = Toy(VowelsConstants.VowelToy.I, 2);
        });
        // Subscribed before the first Step, so the WORLD entry the first test expects is captured.
        input.OnGameStateChanged += t => changes.Add(t);
        EngineHost.Step();
    }

    int Left() { return EngineHost.Logs.Count(l => l == "leaveGame"); }

    [Fact]
    public void TheQuitButtonAsksDisengagementAndWithNoTouchDownTheGameIsLeft()
    {
        // Setting DOOR twice adds only one DOOR entry: a repeated game type is not reported again.
        input.SetGameType(InputManager.eGAMETYPE.DOOR);
        input.SetGameType(InputManager.eGAMETYPE.DOOR);
        Assert.Equal(new[] { InputManager.eGAMETYPE.WORLD, InputManager.eGAMETYPE.DOOR }, changes);
        // Screen(4, 3) = (1638.4, 1228.8), the quit button's position.
        EngineHost.MouseDown(Screen(4, 3));
        EngineHost.Step();
        // Input stays disabled while the quit button is held.
        Assert.False(InputManager.inputEnabled);
        EngineHost.MouseUp();
        // Within 0.1 s of release, input is back on and the game has been left.
        EngineHost.Run(0.1f);
        Assert.True(InputManager.inputEnabled);
        Assert.True(Left() > 0);
    }

    [Fact]
    public void AHoldBegunOnTheSubmarineLeavesOnceOffItAndOnlyOutsideTheWorld()
    {
        // In WORLD, a hold on the submarine does not start the exit counter.
        EngineHost.TouchDown(0, Screen(0, 0));
        EngineHost.Run(0.5f);
        Assert.Equal(0f, input.fExitGameCounter);
        EngineHost.TouchUp(0);
        EngineHost.Step();

        input.SetGameType(InputManager.eGAMETYPE.DOOR);
        // Screen(3, 0) is off the submarine, so a hold there in DOOR does not count either.
        EngineHost.TouchDown(0, Screen(3, 0));
        EngineHost.Run(0.5f);
        Assert.Equal(0f, input.fExitGameCounter);
        EngineHost.TouchUp(0);
        EngineHost.Step();

        // A hold begun on the submarine in DOOR builds the counter past 0.4 s without leaving;
        // sliding off it leaves exactly once, and lifting the finger resets the counter to zero.
        EngineHost.TouchDown(0, Screen(0, 0));
        EngineHost.Run(0.5f);
        Assert.True(input.fExitGameCounter > 0.4f);
        Assert.Equal(0, Left());
        EngineHost.TouchMove(0, Screen(3, 0));
        EngineHost.Step();
        Assert.Equal(1, Left());
        EngineHost.TouchUp(0);
        EngineHost.Step();
        Assert.Equal(0f, input.fExitGameCounter);
    }

    static Color Tint(ToyEmulator toy) { return toy.GetComponent<SpriteRenderer>().color; }

    [Fact]
    public void APressedToyLightsAndGreysTheOthersWhileHeldInTheVacuumAndForFiveSecondsAtTheDoor()
    {
        // In the vacuum game the pressed toy stays lit and the others grey for the whole 6 s hold,
        // with input disabled; within 1 s of release all tints return to white and input is
        // re-enabled.
        input.SetGameType(InputManager.eGAMETYPE.VACCUUM);
        EngineHost.MouseDown(Screen(-2, -3));
        EngineHost.Run(6f);
        Assert.True(toyE.hilight.activeSelf);
        Assert.False(toyA.hilight.activeSelf);
        Assert.Equal(new[] { Color.gray, Color.white, Color.gray }, new[] { toyA, toyE, toyI }.Select(Tint));
        Assert.False(InputManager.inputEnabled);
        EngineHost.MouseUp();
        EngineHost.Run(1f);
        Assert.False(toyE.hilight.activeSelf);
        Assert.All(new[] { toyA, toyE, toyI }, t => Assert.Equal(Color.white, Tint(t)));
        Assert.True(InputManager.inputEnabled);

        // At the door a single tap is enough: it logs triggervowel(), lights toy A and greys the
        // rest, and that state still holds after 1 s but is cleared by 6 s.
        input.SetGameType(InputManager.eGAMETYPE.DOOR);
        EngineHost.Tap(Screen(-4, -3));
        Assert.Contains("triggervowel()", EngineHost.Logs);
        EngineHost.Run(1f);
        Assert.True(toyA.hilight.activeSelf);
        Assert.Equal(new[] { Color.white, Color.gray, Color.gray }, new[] { toyA, toyE, toyI }.Select(Tint));
        EngineHost.Run(5f);
        Assert.False(toyA.hilight.activeSelf);
        Assert.All(new[] { toyA, toyE, toyI }, t => Assert.Equal(Color.white, Tint(t)));
    }
}
