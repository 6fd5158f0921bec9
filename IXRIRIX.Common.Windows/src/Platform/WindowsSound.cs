using System;
using CoreAudio;
using IXRIRIX.Common.Platform;

namespace IXRIRIX.Common.Windows.Platform
{
    // A sound file loaded for one playback endpoint; playing it again restarts it.
    public class WindowsSound : ISound
    {
        private readonly Endpoint _endpoint;
        private readonly byte[] _sound;
        private Action _stop;

        public WindowsSound(Endpoint endpoint, byte[] sound)
        {
            _endpoint = endpoint;
            _sound = sound;
        }

        public void Play(bool loop)
        {
            Stop();
            _stop = _endpoint.Play(_sound, loop);
        }

        public void Stop()
        {
            _stop?.Invoke();
            _stop = null;
        }
    }
}
