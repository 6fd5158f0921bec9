using System.Linq;

namespace IXRIRIX.Common.Extensions
{
    public static class AudioCodecsExtensions
    {
        // Parses codec names (case-insensitive), dropping unknown ones and, when given, those not in allowed.
        public static AudioCodecs[] ToAudioCodecs(this string[] names, AudioCodecs[] allowed = null) =>
            names.ToEnumerableWithNullCheck()
                .Select(n => n.TryToEnum(typeof(AudioCodecs), true, out var c) ? (AudioCodecs?)(AudioCodecs)c : null)
                .Where(c => c.HasValue && (allowed == null || allowed.Contains(c.Value)))
                .Select(c => c.Value)
                .ToArray();
    }
}
