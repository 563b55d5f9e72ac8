/*
 * Checks rod detection in BRILELORManager: toys laid as touch contacts are reported through
 * OnRodsDetected after a short delay, with side lengths matched within maxApprox, conflicts
 * between rods sharing a touch settled, a finger count standing in for rods in finger mode, and
 * the new method tracking an expected rod by finger. The last tests cover RemoveDuplicates and the
 * play-mode and unlock flags saved in PlayerPrefs. Rod mode is stored before each manager is built
 * because the manager reads it when it starts.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class ToyLettersDetectionTests : ToyLettersTest
{
    [Fact]
    public void TwoRodsAndAStrayTouchAreReportedTogetherAfterTheDelay()
    {
        // Stored before the manager is built; without it, as in the finger test below, withRods
        // reads false.
        PlayerPrefs.SetInt(BRILELORManager.PLAY_MODE_KEY, 1);
        Manager();
        // One toy lands a frame after the other (a frame's best candidate is taken), the stray last.
        Down(0, Place(Rod(1), new Vector2(5, 5)));
        EngineHost.Step();
        Down(3, Place(Rod(3), new Vector2(80, 50)));
        EngineHost.Step();
        // 190 × 140 mm turned into screen pixels the same way Place does, far from both rods and
        // part of neither.
        Down(6, new Vector2(190, 140) * Screen.dpi / 25.4f);
        // After 0.05 s nothing is reported; by 0.15 s both rods arrive in one list, "a" then "i",
        // and the stray touch appears in none.
        EngineHost.Run(0.05f);
        Assert.Empty(detected);

        EngineHost.Run(0.1f);
        Assert.Equal(new[] { "ai" }, detected.Select(Names));
        removed = 0;
        // Removal is reported one frame after the lift, not in the lift's own frame, and brings no
        // new detection.
        Up(0, 1, 2, 3, 4, 5, 6);
        EngineHost.Step();
        Assert.Equal(0, removed);
        EngineHost.Step();
        Assert.True(removed > 0);
        Assert.Single(detected);
    }

    [Fact]
    public void AToyLiftedWithinTheDelayIsNotReported()
    {
        PlayerPrefs.SetInt(BRILELORManager.PLAY_MODE_KEY, 1);
        Manager();
        Down(0, Place(Rod(3), new Vector2(40, 40)));
        // Lifted at 0.03 s, before the delay ends, so the rod is never reported.
        EngineHost.Run(0.03f);
        Up(0, 1, 2);
        EngineHost.Run(0.2f);
        Assert.Empty(detected);
    }

    [Fact]
    public void ASideJustOutsideTheAllowedErrorIsNotARodForThreeContactsOrTwo()
    {
        PlayerPrefs.SetInt(BRILELORManager.PLAY_MODE_KEY, 1);
        BRILELORManager manager = Manager();
        Assert.Equal(15f, manager.maxApprox);
        foreach (float error in new[] { 15.2f, 14.8f })
        {
            Vector2[] points = Place(Rod(3), new Vector2(40, 40));
            // Moving p1 down lengthens the p1–p3 side by exactly the error, so 15.2 mm lies past
            // the 15 mm allowance and 14.8 within; only the 14.8 tries report.
            points[0].y -= error * Screen.dpi / 25.4f;
            Down(0, points);
            EngineHost.Run(0.2f);
            Up(0, 1, 2);
            EngineHost.Run(0.1f);
        }
        manager.rods[0].twoTouchPoints = true;
        foreach (float error in new[] { 15.2f, 14.8f })
        {
            // Two contacts d12 plus the error apart, converted from mm to pixels, for rod 1 now
            // read as a two-contact toy.
            Down(0, new Vector2(400, 400), new Vector2(400 + (manager.rods[0].d12 + error) * Screen.dpi / 25.4f, 400));
            EngineHost.Run(0.2f);
            Up(0, 1);
            EngineHost.Run(0.1f);
        }
        // One report per accepted try: "i" from the three-contact 14.8 try, "a" from the
        // two-contact one.
        Assert.Equal(new[] { "i", "a" }, detected.Select(Names));
    }

    [Fact]
    public void TwoRodsSharingAPointKeepTheBetterOneOrIfApartInTimeTheLowerOne()
    {
        PlayerPrefs.SetInt(BRILELORManager.PLAY_MODE_KEY, 1);
        Manager();
        Vector2[] e = Place(Rod(2), new Vector2(40, 40));
        // With y = 16.36 = 40 − 23.64, a's p3 lands on e's p1 at (40, 40), so the rods share that
        // touch; shifting a's p2 by 3 mm makes a the poorer fit. Only a[0] and a[1] get new
        // fingers.
        Vector2[] a = Place(Rod(1), new Vector2(40, 16.36f));
        a[1].x += 3f * Screen.dpi / 25.4f;
        for (int gap = 0; gap < 2; gap++)
        {
            Down(0, e);
            // With gap 0 both rods appear in one frame and e, the better fit, is kept; with gap 1,
            // a comes a frame later and a, rod 1, the lower number, is kept.
            if (gap > 0) EngineHost.Step();
            Down(3, a[0], a[1]);
            EngineHost.Run(0.2f);
            Up(0, 1, 2, 3, 4);
            EngineHost.Run(0.1f);
        }
        Assert.Equal(new[] { "e", "a" }, detected.Select(Names));
    }

    [Fact]
    public void WithoutRodsTheFingerCountIsTheRodAndATapOnTheSceneIsNotOne()
    {
        BRILELORManager manager = Manager();
        Assert.False(manager.withRods);
        // After TapObjectInScene, a single finger held 0.3 s is not taken as rod 1.
        manager.TapObjectInScene();
        EngineHost.TouchDown(0, new Vector2(500, 500));
        EngineHost.Run(0.3f);
        Up(0);
        EngineHost.Run(0.1f);
        Assert.Empty(detected);

        // Three fingers, the third a frame later, count as rod 3 "i"; a lone finger afterwards is
        // rod 1 "a".
        Down(0, new Vector2(500, 500), new Vector2(700, 500));
        EngineHost.Step();
        EngineHost.TouchDown(2, new Vector2(900, 500));
        EngineHost.Run(0.2f);
        Up(0, 1, 2);
        EngineHost.Run(0.5f);
        Assert.Equal(new[] { "i" }, detected.Select(Names));

        EngineHost.TouchDown(0, new Vector2(500, 500));
        EngineHost.Run(0.2f);
        Assert.Equal(new[] { "i", "a" }, detected.Select(Names));
    }

    [Fact]
    public void TheNewMethodFollowsAnExpectedRodByFingerAndReportsTheDpiItMatched()
    {
        PlayerPrefs.SetInt(BRILELORManager.PLAY_MODE_KEY, 1);
        BRILELORManager manager = Manager(newMethod: true);
        float dpiSeen = 0f;
        manager.ExpectToy(3, dpi => dpiSeen = dpi);
        // Placed at 300 dpi rather than the screen's dpi, so the callback shows the dpi the match
        // was measured at.
        Vector2[] points = Place(Rod(3), new Vector2(40, 40), 300f);
        Down(0, points);
        EngineHost.Step();
        Assert.Equal(300f, dpiSeen, 1);
        Assert.Equal(new[] { "i" }, detected.Select(Names));
        BRILELORFoundRod rod = manager.currentRods.Single();
        Assert.Equal(new[] { 0, 1, 2 }, rod.fingerIds);

        Vector2 shift = new Vector2(100, 50);
        for (int i = 0; i < 3; i++) EngineHost.TouchMove(i, points[i] + shift);
        EngineHost.Step();
        Assert.Equal(TouchPhase.Moved, rod.phase);
        // b follows the second finger to its moved point, and the move raises no new detection.
        Assert.Equal(points[1] + shift, rod.b);
        Assert.Single(detected);

        Up(0, 1, 2);
        EngineHost.Step();
        // One removal right after the lift; the rod leaves currentRods a frame later.
        Assert.Equal(1, removed);
        EngineHost.Step();
        Assert.Empty(manager.currentRods);

        // A two-contact toy is matched on its longest side and reports the dpi it was seen at.
        manager.rods[2].twoTouchPoints = true;
        dpiSeen = 0f;
        Down(0, points[0], points[1]);
        EngineHost.Step();
        Assert.Equal(300f, dpiSeen, 1);
    }

    [Fact]
    public void ARodWhoseTwoLongestSidesAreEqualIsFound()
    {
        PlayerPrefs.SetInt(BRILELORManager.PLAY_MODE_KEY, 1);
        BRILELORManager manager = Manager();
        // Sides p1–p2 and p2–p3 are both √(20² + 60²) ≈ 63.2 and p1–p3 is 40, so the two longest
        // sides tie.
        manager.rods[2] = new BRILELORRod { name = "i", number = 3, p1 = Vector2.zero, p2 = new Vector2(20, 60), p3 = new Vector2(40, 0) };
        manager.InitRods();
        Vector2[] points = Place(manager.rods[2], new Vector2(40, 40));
        // A one-pixel nudge, so the contacts are not an exact copy of the rod.
        points[1].x += 1f;
        Down(0, points);
        EngineHost.Run(0.2f);
        Assert.Equal(new[] { "i" }, detected.Select(Names));
    }

    [Fact]
    public void AFingerVanishingWhileAnotherPointIsLostOnlyDropsThatPoint()
    {
        PlayerPrefs.SetInt(BRILELORManager.PLAY_MODE_KEY, 1);
        BRILELORManager manager = Manager(newMethod: true);
        Down(0, Place(Rod(3), new Vector2(40, 40)));
        EngineHost.Step();
        BRILELORFoundRod rod = manager.currentRods.Single();
        Up(0);
        EngineHost.Step();
        // Finger 2 goes while the manager misses those frames, so to it the finger vanishes.
        manager.enabled = false;
        Up(2);
        EngineHost.Run(0.05f);
        manager.enabled = true;
        // A new touch far away gives the manager a frame to see that finger 2 is gone; only finger
        // 1 stays in the rod, which remains current.
        EngineHost.TouchDown(3, new Vector2(1800, 1400));
        EngineHost.Step();
        Assert.Equal(new[] { 1 }, rod.fingerIds);
        Assert.Contains(rod, manager.currentRods);
    }

    [Fact]
    public void RemovingDuplicatesKeepsOneCopyOfEachValue()
    {
        var list = new List<int> { 1, 2, 1, 1, 3, 2 };
        list.RemoveDuplicates();
        // The last copy of each value stays, in the order of those last copies: 1 at index 3, 3 at
        // index 4, 2 at index 5.
        Assert.Equal(new[] { 1, 3, 2 }, list);
    }

    [Fact]
    public void PlayModeIsStoredByTheSingletonOnlyAndAnnounced()
    {
        BRILELORManager manager = Manager();
        BRILELORManager other = Manager(singleton: false);
        int changes = 0, otherChanges = 0;
        manager.OnModeChanged += () => changes++;
        other.OnModeChanged += () => otherChanges++;

        manager.ToggleRods();
        Assert.True(manager.toyMode);
        Assert.Equal(1, PlayerPrefs.GetInt(BRILELORManager.PLAY_MODE_KEY));
        // The non-singleton's change writes nothing to PlayerPrefs but still raises its own
        // OnModeChanged.
        other.withRods = false;
        Assert.Equal(1, PlayerPrefs.GetInt(BRILELORManager.PLAY_MODE_KEY));
        manager.toyMode = false;
        Assert.Equal(0, PlayerPrefs.GetInt(BRILELORManager.PLAY_MODE_KEY));
        // The singleton's two changes, ToggleRods and toyMode = false, each raise its event once.
        Assert.Equal(2, changes);
        Assert.Equal(1, otherChanges);
    }

    [Fact]
    public void UnlockingSavesTheFlagAndAnnouncesItClearingDeletesIt()
    {
        BRILELORManager manager = Manager();
        int unlocks = 0;
        // OnUnlocked is static; the base constructor clears it, so handlers left by earlier tests
        // are not counted.
        BRILELORManager.OnUnlocked += () => unlocks++;
        string saved = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
        Assert.False(manager.unlocked);

        manager.unlocked = true;
        Assert.True(manager.unlocked);
        // Setting the flag writes PlayerPrefs.json with the key and raises OnUnlocked once.
        Assert.Contains("GAME_UNLOCKED", File.ReadAllText(saved));
        Assert.Equal(1, unlocks);

        // Clearing deletes the key from memory and from the file, and raises nothing.
        manager.unlocked = false;
        Assert.False(PlayerPrefs.HasKey("GAME_UNLOCKED"));
        Assert.DoesNotContain("GAME_UNLOCKED", File.ReadAllText(saved));
        Assert.Equal(1, unlocks);
    }
}
