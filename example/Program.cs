// The host: loads the plug-in in a Photon room and runs frames, calling Awake and Update by name.
using System;
using System.Reflection;
using Photon.Pun;

/// <summary>
/// Invokes a non-public instance method with no arguments, the way Unity calls Awake and Update. If
/// the plug-in lacks the method, GetMethod returns null and the call throws.
/// </summary>
public static class Host
{
    private static REPONetTune.Plugin plugin;

    private static void Call(string name) =>
        plugin.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(plugin, null);

    public static void Load()
    {
        PhotonNetwork.InRoom = true;
        plugin = new REPONetTune.Plugin();
        Call("Awake");
    }

    public static void Frame(int ping, float seconds)
    {
        PhotonNetwork.Ping = ping;
        UnityEngine.Time.unscaledDeltaTime = seconds;
        Call("Update");
    }

    public static void Main(string[] args)
    {
        Load();
        // Set after Load, so Awake still sees the earlier value.
        PhotonNetwork.IsMasterClient = args.Length > 0 && args[0] == "host";
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string[] frame = line.Split(' ');
            // Each line holds the ping and the frame time in milliseconds: "50 16" gives ping 50
            // and a frame of 0.016 s. A line without two integers throws.
            Frame(int.Parse(frame[0]), int.Parse(frame[1]) / 1000f);
        }
        Console.WriteLine("send/ser=" + PhotonNetwork.SendRate + "/" + PhotonNetwork.SerializationRate);
    }
}
