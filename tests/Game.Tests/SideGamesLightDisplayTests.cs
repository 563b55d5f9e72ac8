/*
 * Builds a light display scene: a manager with a Gradient child and five R{r}_Targets groups of r
 * targets each, a suction particle system, a submarine at x = -30, and five pictures in the vowel
 * order "eioua", each with five sprite parts. After one Step the constructor calls LoadObjects,
 * SetObjectTarget with the submarine and then StartGame, in that order. The tests feed toys in
 * finger mode through Rod and wait on eDisplayState. They check the rounds, the fading and pulling
 * of pictures, the background gradient, and the one-finger hold that stops the game.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// The light display: the manager with its gradient and round targets, five pictures, toy detection in finger mode.
public class SideGamesLightDisplayTests : EngineTest
{
    LightDisplayManager manager;
    Transform submarine;
    SpriteRenderer gradient;

    static GameObject Child(string name, Transform parent, float x = 0)
    {
        var go = new GameObject(name);
        go.transform.parent = parent;
        go.transform.position = new Vector3(x, 0, 0);
        return go;
    }

    public SideGamesLightDisplayTests()
    {
        EngineHost.RegisterResource(BRILELORUtils.PPI_LIST_RESOURCES_PATH, new TextAsset("[]"));
        EngineHost.Build(() =>
        {
            var cam = Child("Main Camera", null).AddComponent<Camera>();
            cam.tag = "MainCamera";
            var rods = Child("BRILELOR", null).AddComponent<BRILELORManager>();
            rods.rods = new List<BRILELORRod>();
            for (int i = 1; i <= 5; i++) rods.rods.Add(new BRILELORRod(i));
            manager = Child("LightDisplay", null).AddComponent<LightDisplayManager>();
            gradient = Child("Gradient", manager.transform).AddComponent<SpriteRenderer>();
            for (int r = 1; r <= 5; r++)
            {
                var targets = Child("R" + r + "_Targets", manager.transform);
                // Target i of round r sits at x = 10r + i, so round one's only target is at x = 10
                // (where the first picture appears) and round three's are at 30, 31 and 32.
                for (int i = 0; i < r; i++) Child("T" + i, targets.transform, 10 * r + i);
            }
            manager.particleSystem = Child("Suction", null).AddComponent<ParticleSystem>();
            submarine = Child("Submarine", null, -30).transform;
            manager.lstMasterDisplayObjs = new List<LightDisplayObject>();
            foreach (char vowel in "eioua")
            {
                var picture = Child("Picture" + vowel, null).AddComponent<LightDisplayObject>();
                picture.cVowel = vowel;
                // Alpha reads a part by casting OBJ_TYPE to an index into arSpriteRenderer, which
                // LoadObjects fills from these children.
                foreach (string part in new[] { "Text", "Vowel_Glow", "Image", "Image_Glow", "Drop_Shadow" })
                    Child(part, picture.transform).AddComponent<SpriteRenderer>();
                manager.lstMasterDisplayObjs.Add(picture);
            }
        });
        EngineHost.Step();
        manager.LoadObjects();
        manager.SetObjectTarget(submarine);
        manager.StartGame();
    }

    static void Rod(int n)
    {
        // Fingers go down together at x = 100, 250, 400, and so on, away from the scene objects,
        // and are held 0.2 s so the count registers as a rod.
        for (int i = 0; i < n; i++) EngineHost.TouchDown(i, new Vector2(100 + 150 * i, 100));
        EngineHost.Run(0.2f);
        for (int i = 0; i < n; i++) EngineHost.TouchUp(i);
        EngineHost.Step();
    }

    static float Alpha(LightDisplayObject picture, LightDisplayObject.OBJ_TYPE part) { return picture.arSpriteRenderer[(int)part].color.a; }

    /// <summary>
    /// Polls every 0.05 s for up to 30 s until the manager accepts input, then steps once more so
    /// the next touches land in that state.
    /// </summary>
    void WaitForInput() { Assert.True(EngineHost.RunUntil(() => manager.eDisplayState == LightDisplayManager.DISPLAY_STATES.HANDLE_INPUT, 30f, 0.05f)); EngineHost.Step(); }

    [Fact]
    public void FiveRoundsOfPicturesAreLitByTheirToysPulledToTheSubmarineThenTheBackgroundLightens()
    {
        // The first picture is shown at round one's target, the gradient reaches 0.8 once input is
        // accepted, and the waiting image fades to alpha 0.25 after 3 s.
        LightDisplayObject first = manager.lstMasterDisplayObjs[0];
        EngineHost.Run(1f);
        Assert.True(first.arSpriteRenderer[0].enabled);
        Assert.Equal(new Vector3(10, 0, 0), first.transform.position);
        WaitForInput();
        Assert.Equal(0.8f, gradient.color.a, 2);
        EngineHost.Run(3f);
        Assert.Equal(0.25f, Alpha(first, LightDisplayObject.OBJ_TYPE.IMAGE), 2);
        // Two fingers are the right toy for the first picture (the second test shows three are
        // not); within 1.5 s the image is fully opaque and drawn at sorting order 4.
        Rod(2);
        EngineHost.Run(1.5f);
        Assert.Equal(1f, Alpha(first, LightDisplayObject.OBJ_TYPE.IMAGE), 2);
        Assert.Equal(4, first.arSpriteRenderer[0].sortingOrder);
        EngineHost.Run(1.5f);
        // After another 1.5 s the suction plays and the picture has been pulled onto the submarine
        // and scaled to zero.
        Assert.True(Printed("[particles] Suction play"));
        Assert.Equal(submarine.position, first.transform.position);
        Assert.Equal(Vector3.zero, first.transform.localScale);

        // Rounds 2 to 5 show as many pictures as the round number, and picture k is answered with
        // the toy for the k-th vowel of "eioua", so round five uses all five.
        for (int round = 2; round <= 5; round++)
            for (int picture = 0; picture < round; picture++)
            {
                WaitForInput();
                Assert.Equal((LightDisplayManager.ROUND)round, manager.eCurrentRound);
                Rod(VowelsConstants.CharToToyId("eioua"[picture]));
            }
        // After the last picture the round returns to NULL within 10 s; one second later the
        // display is IDLE, the gradient is clear and the last picture is hidden.
        Assert.True(EngineHost.RunUntil(() => manager.eCurrentRound == LightDisplayManager.ROUND.NULL, 10f, 0.05f));
        EngineHost.Run(1f);
        Assert.Equal(LightDisplayManager.DISPLAY_STATES.IDLE, manager.eDisplayState);
        Assert.Equal(0f, gradient.color.a, 2);
        Assert.False(manager.lstMasterDisplayObjs[4].arSpriteRenderer[0].enabled);
    }

    [Fact]
    public void AWrongToyChangesNothingAndATwoSecondOneFingerHoldStopsTheGame()
    {
        WaitForInput();
        // A wrong toy leaves the display waiting for input.
        Rod(3);
        EngineHost.Run(1f);
        Assert.Equal(LightDisplayManager.DISPLAY_STATES.HANDLE_INPUT, manager.eDisplayState);
        // One finger held for 1.9 s has not stopped round one; by 2.1 s the game ends: round NULL,
        // IDLE, first picture hidden and gradient clear. After that a right toy no longer restarts
        // anything.
        EngineHost.TouchDown(0, new Vector2(100, 100));
        EngineHost.Run(1.9f);
        Assert.Equal(LightDisplayManager.ROUND.ONE, manager.eCurrentRound);
        EngineHost.Run(0.2f);
        EngineHost.TouchUp(0);
        EngineHost.Run(1f);
        Assert.Equal(LightDisplayManager.ROUND.NULL, manager.eCurrentRound);
        Assert.Equal(LightDisplayManager.DISPLAY_STATES.IDLE, manager.eDisplayState);
        Assert.False(manager.lstMasterDisplayObjs[0].arSpriteRenderer[0].enabled);
        Assert.Equal(0f, gradient.color.a, 2);
        Rod(2);
        EngineHost.Run(2f);
        Assert.Equal(LightDisplayManager.DISPLAY_STATES.IDLE, manager.eDisplayState);
    }
}
