// Stand-in for the Windows Core Audio device enumerator and its notifications: the machine's speakers and microphone;
// a device plugged in (Plug) is announced by its hardware id.
using System;
using System.Collections.Generic;

namespace CoreAudio
{
    public static class Endpoints
    {
        public static readonly List<Endpoint> All = new List<Endpoint>
        {
            new Endpoint { Id = "{0.0.0.00000000}.{speakers}", HardwareId = "HDAUDIO\\FUNC_01", Name = "Speakers", IsDefault = true },
            new Endpoint { Id = "{0.0.1.00000000}.{microphone}", HardwareId = "HDAUDIO\\FUNC_01", Name = "Microphone", Capture = true, IsDefault = true },
        };

        public static event Action<string> Added;

        public static void Plug(params Endpoint[] endpoints)
        {
            lock (All)
                All.AddRange(endpoints);
            foreach (var e in endpoints)
                Added?.Invoke(e.HardwareId);
        }
    }
}
