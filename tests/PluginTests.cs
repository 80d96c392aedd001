/*
 * Runs the Host over the stubs and checks the plug-in's config file, its Photon rates and its
 * diagnostics log. Load gives each run a fresh temporary directory and the config text under test.
 * It also sends console output to the test's log and resets the rates to 30/10 before Awake runs.
 * Frames then go through Host.Frame.
 */
using System;
using System.IO;
using Photon.Pun;
using Xunit;

// One class, as the tests share the static PhotonNetwork.
public class PluginTests
{
    private const string ConfigPath = "BepInEx/config/user.reponettune.cfg";
    private readonly StringWriter log = new();

    private static (int, int) Rates => (PhotonNetwork.SendRate, PhotonNetwork.SerializationRate);

    private void Load(string config)
    {
        Directory.SetCurrentDirectory(Directory.CreateTempSubdirectory().FullName);
        Directory.CreateDirectory("BepInEx/config");
        File.WriteAllText(ConfigPath, config);
        Console.SetOut(log);
        PhotonNetwork.SendRate = 30;
        PhotonNetwork.SerializationRate = 10;
        Host.Load();
    }

    [Fact]
    public void LoadFollowsTheConfigFileAndWritesTheMissingSettings()
    {
        Load("[Network]\nTuneRates = false\n");
        Host.Frame(50, 0f);
        // TuneRates = false keeps the rates at 30/10, even though Load leaves InRoom true.
        Assert.Equal((30, 10), Rates);
        string file = File.ReadAllText(ConfigPath);
        Assert.Contains("SendRate = 40", file);
        Assert.Contains("# Інтервал запису\nIntervalSeconds = 5", file);
        Assert.Contains("REPONetTune loaded", log.ToString());
    }

    [Fact]
    public void RatesAreKeptInARoomWhileTuning()
    {
        Load("");
        PhotonNetwork.InRoom = false;
        Host.Frame(50, 0f);
        Assert.Equal((30, 10), Rates);
        PhotonNetwork.InRoom = true;
        Host.Frame(50, 0f);
        Assert.Equal((40, 20), Rates);
    }

    [Fact]
    public void DiagnosticsLogEachIntervalFromItsOwnSamples()
    {
        Load("[Diagnostics]\nEnabled = false\n");
        Host.Frame(50, 10f);
        Load("[Diagnostics]\nIntervalSeconds = 0.5\n");
        // With a 0.5 s interval, the 0.1 s and 0.4 s frames make one interval: last ping 65,
        // jitter 65-40=25, two frames in 0.5 s give fps 4, and the worst frame is 400 ms.
        Host.Frame(40, 0.1f);
        Assert.DoesNotContain("role=", log.ToString());
        Host.Frame(65, 0.4f);
        PhotonNetwork.IsMasterClient = true;
        // These two 0.25 s frames form a new interval, so jitter is 0 and the earlier pings are
        // gone.
        Host.Frame(50, 0.25f);
        Host.Frame(50, 0.25f);
        Assert.EndsWith(
            "[REPONetTune] role=CLIENT ping=65ms jitter(max-min ping)=25ms fps=4 worstFrame=400ms send/ser=40/20\n" +
            "[REPONetTune] role=HOST ping=50ms jitter(max-min ping)=0ms fps=4 worstFrame=250ms send/ser=40/20\n",
            log.ToString());
    }
}
