using System.Linq;
using UnityEngine;
using Xunit;

public class ToyLettersScreensTests : ToyLettersTest
{
    [Fact]
    public void TheDebugOverlayLogsDetectedRodsAndLabelsThem()
    {
        PlayerPrefs.SetInt(BRILELORManager.PLAY_MODE_KEY, 1);
        Manager(newMethod: true, listen: false);
        EngineHost.Build(() => new GameObject("Debug").AddComponent<BRILELORTestScript>());
        Down(0, Place(Rod(2), new Vector2(40, 40)));
        EngineHost.Step();
        Assert.Contains("Rods detected : { e  }", EngineHost.Logs);
        Assert.Contains("label: [BRILELORRod: name=e]", EngineHost.GuiDrawn);
        Assert.Contains(EngineHost.GuiDrawn, l => l.StartsWith("label: [BRILELORFoundRod: rod=[BRILELORRod: name=e]"));
    }
}
