// Stand-ins for BepInEx (config file, log), Unity and Photon PUN (values set by the host).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using BepInEx.Configuration;

namespace BepInEx
{
    public class BepInPlugin : Attribute
    {
        /// <summary>
        /// The arguments are dropped in this stub, unlike BepInEx, which keeps them as GUID, Name
        /// and Version.
        /// </summary>
        public BepInPlugin(string guid, string name, string version)
        {
        }
    }

    public class LogSource(string source)
    {
        public void LogInfo(string message) => Console.WriteLine("[" + source + "] " + message);
    }

    public abstract class BaseUnityPlugin : UnityEngine.MonoBehaviour
    {
        protected ConfigFile Config;
        protected LogSource Logger;

        protected BaseUnityPlugin()
        {
            var arguments = GetType().GetCustomAttributesData()[0].ConstructorArguments;
            Config = new ConfigFile("BepInEx/config/" + arguments[0].Value + ".cfg");
            Logger = new LogSource((string)arguments[1].Value);
        }
    }
}

namespace BepInEx.Configuration
{
    public class ConfigEntry<T>(T value)
    {
        /// <summary>
        /// Value is read-only in this stub, unlike BepInEx, where setting it changes the entry.
        /// </summary>
        public T Value => value;
    }

    public class ConfigFile(string path)
    {
        private List<string> lines = new(File.Exists(path) ? File.ReadAllLines(path) : new string[0]);

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
        {
            string header = "[" + section + "]", current = null;
            foreach (string line in lines)
            {
                string[] pair = line.Split('=');
                if (line.StartsWith("["))
                    current = line;
                else if (current == header && pair.Length == 2 && pair[0].Trim() == key)
                    return new((T)Convert.ChangeType(pair[1].Trim(), typeof(T), CultureInfo.InvariantCulture));
            }
            if (current != header)
                lines.Add(header);
            lines.Add("# " + description);
            lines.Add(key + " = " + Convert.ToString(defaultValue, CultureInfo.InvariantCulture));
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllLines(path, lines);
            return new(defaultValue);
        }
    }
}

namespace UnityEngine
{
    public class MonoBehaviour
    {
    }

    public static class Time
    {
        public static float unscaledDeltaTime;
    }
}

namespace Photon.Pun
{
    public static class PhotonNetwork
    {
        public static bool InRoom;
        public static bool IsMasterClient;
        public static int SendRate = 30;
        public static int SerializationRate = 10;
        public static int Ping;

        /// <summary>
        /// Returns whatever the host stored in Ping, unlike PUN, which measures the round trip.
        /// </summary>
        public static int GetPing() => Ping;
    }
}
