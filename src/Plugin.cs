/*
 * Plugin for BepInEx that, while in a Photon room, pushes configured send and serialization rates
 * onto Photon every frame and periodically logs ping, ping spread, frame rate and worst frame
 * time. Awake binds the config entries, and Update reads them each frame. The diagnostic fields
 * gather data across frames and are reset after each log line.
 */
using BepInEx;
using BepInEx.Configuration;
using Photon.Pun;
using UnityEngine;

namespace REPONetTune
{
    [BepInPlugin("user.reponettune", "REPONetTune", "0.1.0")]
    public class Plugin : BaseUnityPlugin
    {
        private ConfigEntry<bool> tuneRates;
        private ConfigEntry<int> sendRate;
        private ConfigEntry<int> serializationRate;
        private ConfigEntry<bool> diagnostics;
        private ConfigEntry<float> logInterval;

        /// <summary>
        /// Update dereferences these entries, so it relies on Awake having bound them first.
        /// </summary>
        private void Awake()
        {
            tuneRates = Config.Bind("Network", "TuneRates", true,
                "Змінювати SendRate/SerializationRate");
            sendRate = Config.Bind("Network", "SendRate", 40,
                "Скільки разів/с Photon відправляє пакети (станд. ~30)");
            serializationRate = Config.Bind("Network", "SerializationRate", 20,
                "Скільки разів/с оновлюється стан об'єктів (станд. ~10)");
            diagnostics = Config.Bind("Diagnostics", "Enabled", true,
                "Писати пінг/джитер/кадри в BepInEx лог");
            logInterval = Config.Bind("Diagnostics", "IntervalSeconds", 5f,
                "Інтервал запису");

            Logger.LogInfo("REPONetTune loaded");
        }

        private float worstFrame;
        private float frames;
        private float timer;
        private int maxPing;
        private int minPing = int.MaxValue;

        private void Update()
        {
            // Outside a room nothing is applied or measured, so the counters hold their values
            // until a room is joined.
            if (!PhotonNetwork.InRoom) return;

            // --- Швидші пакети/оновлення стану ---
            // Стандартно: SendRate=30, SerializationRate=10.
            if (tuneRates.Value)
            {
                // Assigns only on mismatch, so a rate changed elsewhere is overwritten on the next
                // frame.
                if (PhotonNetwork.SendRate != sendRate.Value)
                    PhotonNetwork.SendRate = sendRate.Value;
                if (PhotonNetwork.SerializationRate != serializationRate.Value)
                    PhotonNetwork.SerializationRate = serializationRate.Value;
            }

            // With diagnostics off, tuning still runs but the counters stop accumulating.
            if (!diagnostics.Value) return;

            // --- Вимірюємо кадри та пінг ---
            float dt = Time.unscaledDeltaTime;
            if (dt > worstFrame) worstFrame = dt;
            frames++;
            timer += dt;

            int ping = PhotonNetwork.GetPing();
            // minPing starts at int.MaxValue, so the first sample always replaces it.
            if (ping < minPing) minPing = ping;
            if (ping > maxPing) maxPing = ping;

            // With a 5 s interval at a steady 60 fps, about 300 frames accumulate and fps prints
            // as 300/5 = 60.
            if (timer >= logInterval.Value)
            {
                int now = PhotonNetwork.GetPing();
                // If the samples range from 40 to 70 ms, jitter is 70 - 40 = 30.
                int jitter = maxPing - (minPing == int.MaxValue ? maxPing : minPing);
                minPing = int.MaxValue;
                maxPing = 0;
                string role = PhotonNetwork.IsMasterClient ? "HOST" : "CLIENT";
                Logger.LogInfo(
                    "role=" + role +
                    " ping=" + now + "ms" +
                    " jitter(max-min ping)=" + jitter + "ms" +
                    " fps=" + (frames / timer).ToString("F0") +
                    " worstFrame=" + (worstFrame * 1000f).ToString("F0") + "ms" +
                    " send/ser=" + PhotonNetwork.SendRate + "/" + PhotonNetwork.SerializationRate);
                worstFrame = 0; frames = 0; timer = 0;
            }
        }
    }
}
