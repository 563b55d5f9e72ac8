/*
 * Checks how the DPI calibration in BRILELORUtils is chosen when a manager starts: this device's
 * entry in the fetched PPI list, values stored in PlayerPrefs, the bundled list when the fetched
 * one is missing or silent, a default for a screen reporting no dpi, and later overrides from
 * unlock samples. Each test builds a manager with listen: false, then reads the static calibration
 * and the PlayerPrefs keys it is saved under.
 */
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

public class ToyLettersCalibrationTests : ToyLettersTest
{
    [Fact]
    public void ThisDevicesEntryInTheFetchedListIsUsedLoggedAndSaved()
    {
        string list = Path.Combine(Application.persistentDataPath, "devices-ppi.json");
        // The first entry names another model, so the test expects only the second entry, the one
        // matching this device, to be taken.
        File.WriteAllText(list, "[{\"model\": \"Other\", \"ppi\": 100}, {\"model\": \"Stand-in Tablet\", \"ppi\": 300, \"approxMultiplier\": 1.5, \"enablePhaseCheck\": false}]");
        // A file URI, so the list is read from disk through the same fetch path as a remote list.
        BRILELORUtils.PPI_LIST_URL = new System.Uri(list).AbsoluteUri;
        BRILELORManager manager = Manager(listen: false);

        Assert.Equal(300f, BRILELORUtils.actualDPI);
        // 22.5 is 15 × 1.5, where 15 is the maxApprox the detection tests see with no multiplier.
        Assert.Equal(22.5f, manager.maxApprox);
        // The manager's phase flag follows the entry's enablePhaseCheck of false, which is saved
        // as 0 below.
        Assert.False(manager.detectOnlyInBeganPhase);
        Assert.Contains("_actualDPI: 300", EngineHost.Logs);
        Assert.Equal(300f, PlayerPrefs.GetFloat(BRILELORUtils.DEVICE_PPI_KEY));
        Assert.Equal(1.5f, PlayerPrefs.GetFloat(BRILELORUtils.APPROX_MULTIPLIER_KEY));
        Assert.Equal(0, PlayerPrefs.GetInt(BRILELORUtils.ENABLE_PHASE_CHECK_KEY));
    }

    [Fact]
    public void StoredValuesStandWithoutAnEntryAndTheBundledListStandsInForAnUnreachableOne()
    {
        PlayerPrefs.SetFloat(BRILELORUtils.DEVICE_PPI_KEY, 200f);
        PlayerPrefs.SetFloat(BRILELORUtils.APPROX_MULTIPLIER_KEY, 2f);
        Manager(listen: false);
        Assert.Equal(200f, BRILELORUtils.actualDPI);
        Assert.Equal(2f, BRILELORUtils.approxMultiplier);

        // Resets the once-per-launch calibration while PlayerPrefs keep 200 and 2, so the bundled
        // entry for the next model is shown to win over the stored values.
        NewSession();
        SystemInfo.deviceModel = "Nexus 7";
        Manager(listen: false);
        Assert.Equal(323f, BRILELORUtils.actualDPI);
        Assert.Equal(1.5f, BRILELORUtils.approxMultiplier);
        Assert.Equal(1, BRILELORUtils.enablePhaseCheck);
    }

    [Fact]
    public void AScreenThatReportsNoDpiIsTakenAtTheDefaultDensity()
    {
        EngineHost.SetScreen(2048, 1536, 0f);
        Manager(listen: false);
        Assert.Equal(160f, BRILELORUtils.actualDPI);
        Assert.Equal(160f, PlayerPrefs.GetFloat(BRILELORUtils.DEVICE_PPI_KEY));
    }

    [Fact]
    public void AListThatDoesNotAnswerIsGivenUpAfterTwoSeconds()
    {
        // Port 0 takes any free port; the listener never accepts, so the request gets no answer.
        var server = new TcpListener(IPAddress.Loopback, 0);
        server.Start();
        try
        {
            BRILELORUtils.PPI_LIST_URL = "http://localhost:" + ((IPEndPoint)server.LocalEndpoint).Port + "/devices-ppi_ANDROID.json";
            SystemInfo.deviceModel = "SM-T510";
            Manager(listen: false);
            // At 1.9 s the screen's own dpi is still in use; by 2.1 s the fetch has been given up
            // and the bundled value for this model applies.
            EngineHost.Run(1.9f);
            Assert.Equal(Screen.dpi, BRILELORUtils.actualDPI);
            EngineHost.Run(0.2f);
            Assert.Equal(224f, BRILELORUtils.actualDPI);
        }
        finally { server.Stop(); }
    }

    [Fact]
    public void UnlockSamplesOverrideTheDpiOnlyWhenTheyAgreeDifferAndAreLikely()
    {
        Manager(listen: false);
        float[][] refused =
        {
            new[] { 270f, 300f },         // spread of 10 % of the largest
            new[] { 270f, 272f },         // within 5 % of the current 264
            new[] { 70f, 70f },           // 70 dpi or less
            new[] { 700f, 700f },         // 700 dpi or more
        };
        foreach (float[] samples in refused) BRILELORUtils.UpdateDPIFromUnlockInfo(samples);
        Assert.Equal(264f, BRILELORUtils.actualDPI);

        // These three agree (310 − 300 = 10, about 3 % of 310), lie between 70 and 700, and differ
        // from 264 by about 15 %, so 305, both their mean and middle value, is taken and saved.
        BRILELORUtils.UpdateDPIFromUnlockInfo(new[] { 300f, 310f, 305f });
        Assert.Equal(305f, BRILELORUtils.actualDPI);
        Assert.Equal(305f, PlayerPrefs.GetFloat(BRILELORUtils.DEVICE_PPI_KEY));
    }
}
