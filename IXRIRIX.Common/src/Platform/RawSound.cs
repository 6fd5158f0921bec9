using System.IO;

namespace IXRIRIX.Common.Platform
{
    // Encoded sound file bytes (e.g. WAV) handed to IAudioDevice.LoadSound.
    public class RawSound
    {
        public RawSound(byte[] buffer)
        {
            Buffer = buffer;
        }

        public byte[] Buffer { get; }

        public static RawSound FromFile(string fileName)
        {
            return new RawSound(File.ReadAllBytes(fileName));
        }
    }
}
