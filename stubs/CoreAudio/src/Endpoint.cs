// Stand-in for one Windows Core Audio endpoint (speakers, headset, microphone) and its playback: no sound card; every sound
// played or stopped on it is kept in Told, e.g. "Play Speakers 44 bytes loop", "Stop Speakers".
using System;
using System.Collections.Concurrent;

namespace CoreAudio
{
    public class Endpoint
    {
        public static readonly ConcurrentQueue<string> Told = new ConcurrentQueue<string>();

        public string Id { get; set; }

        // The hardware the endpoint belongs to: a headset's speaker and microphone share it.
        public string HardwareId { get; set; }

        public string Name { get; set; }

        public bool Capture { get; set; }

        public bool IsDefault { get; set; }

        public bool Active { get; set; } = true;

        public bool Muted { get; set; }

        // Plays the sound (again and again when looped) until the returned action stops it.
        public Action Play(byte[] sound, bool loop)
        {
            Told.Enqueue($"Play {Name} {sound.Length} bytes{(loop ? " loop" : "")}");
            return () => Told.Enqueue("Stop " + Name);
        }
    }
}
