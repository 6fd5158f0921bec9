/*
 * Works out the SIP client's playout and recording device indexes and its codec list from an
 * AudioInfo, then passes them to the client's own SetupAudio. For each direction it first looks up
 * the configured device name. If that name is empty or not found, it falls back to the platform's
 * active default device, matched by case-insensitive substring against the client's device names.
 * An index still negative after both steps becomes 0.
 */
using Device.Sip.Client;
using ValteRel;
using System.Collections.Generic;
using System.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Platform;

namespace Device.Sip.Extensions
{
    public static class SipClientExtensions
    {
        /// <summary>
        /// Maps configured codecs to client codec types; a codec missing from this map is dropped
        /// in SetupAudio rather than passed on as AUDIOCODEC_NONE.
        /// </summary>
        static readonly Dictionary<AudioCodecs, AUDIOCODEC_TYPE> CodecMap =
            new Dictionary<AudioCodecs, AUDIOCODEC_TYPE>()
            {
                { AudioCodecs.PCMU, AUDIOCODEC_TYPE.AUDIOCODEC_PCMU },
                { AudioCodecs.PCMA, AUDIOCODEC_TYPE.AUDIOCODEC_PCMA },
                { AudioCodecs.G729, AUDIOCODEC_TYPE.AUDIOCODEC_G729 },
                { AudioCodecs.G722, AUDIOCODEC_TYPE.AUDIOCODEC_G722 },
                { AudioCodecs.GSM, AUDIOCODEC_TYPE.AUDIOCODEC_GSM },
                { AudioCodecs.Opus, AUDIOCODEC_TYPE.AUDIOCODEC_OPUS },
            };

        public static void SetupAudio(this SipClient sip, AudioInfo info, out int playDevice, out int recDevice)
        {
            // When the platform has no audio capability this is null, and both default-device
            // fallbacks below are skipped.
            var audioDeviceCapability = (IAudioCapability)Platform.Current.GetCapability(PlatformCapabilityKind.Audio);

            var headsetDevice = info.Headset?.Value;
            playDevice = -1;
            if (!string.IsNullOrEmpty(headsetDevice))
            {
                playDevice = sip.IndexOfPlayoutDevice(headsetDevice);
            }

            if (audioDeviceCapability != null && playDevice < 0)
            {
                var defaultAudioDevice = audioDeviceCapability
                    .EnumerateDevices(ActiveState.Active, AudioDeviceKind.Output)
                    .FirstOrDefault(b => b.IsDefault)
                    ?.Name;
                if (defaultAudioDevice != null)
                {
                    // FindIndex gives -1 when no client device name contains the default's name; a
                    // default named "Speakers" would match a client entry "Speakers (USB Audio)".
                    playDevice = sip.EnumeratePlayoutDevices().FindIndex(b => b.Contains(defaultAudioDevice, System.StringComparison.OrdinalIgnoreCase));
                }
            }

            var microphoneDevice = info.Microphone?.Value;
            recDevice = -1;
            if (!string.IsNullOrEmpty(microphoneDevice))
            {
                recDevice = sip.IndexOfRecordingDevice(microphoneDevice);
            }

            if (audioDeviceCapability != null && recDevice < 0)
            {
                var defaultAudioDevice = audioDeviceCapability
                    .EnumerateDevices(ActiveState.Active, AudioDeviceKind.Input)
                    .FirstOrDefault(b => b.IsDefault)
                    ?.Name;
                if (defaultAudioDevice != null)
                {
                    recDevice = sip.EnumerateRecordingDevices().FindIndex(b => b.Contains(defaultAudioDevice, System.StringComparison.OrdinalIgnoreCase));
                }
            }

            // Keeps the order of info.Codecs and removes unmapped entries, so PCMU, an unmapped
            // value, then Opus becomes AUDIOCODEC_PCMU, AUDIOCODEC_OPUS.
            var codecs = info.Codecs.Select(b => CodecMap.GetValueOrDefault(b, AUDIOCODEC_TYPE.AUDIOCODEC_NONE)).Where(b => b != AUDIOCODEC_TYPE.AUDIOCODEC_NONE).ToArray();

            // A -1 becomes 0, so the first device in each list is used when both lookups failed;
            // the out parameters report these clamped values.
            playDevice = System.Math.Max(0, playDevice);
            recDevice = System.Math.Max(0, recDevice);
            // Any nonzero value turns each of the three processing options on.
            sip.SetupAudio(playDevice, recDevice,
                codecs,
                info.NoiseReduction != 0,
                info.EchoCancellation != 0,
                info.AutoGain != 0
            );
        }
    }
}
