/*
 * Picks a playout device, a recording device and a codec list for a SipClient from an AudioInfo,
 * then passes them to the client's own SetupAudio. For each direction it tries the configured
 * device name first. If that gives no index, it takes the platform's default active device and
 * matches its name against the client's device list. If there is still no match, it uses index 0.
 * Codecs are translated through a fixed table, and any codec the table lacks is dropped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValteRel;
using IXRIRIX.Common;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Platform;
using Device.NewSip.Client;

namespace Device.NewSip.Extensions
{
    public static class SipClientExtensions
    {
        /// <summary>
        /// Codecs missing from this table turn into AUDIOCODEC_NONE and are filtered out below, so
        /// a new codec only reaches the client once it has an entry here.
        /// </summary>
        private static readonly Dictionary<AudioCodecs, AUDIOCODEC_TYPE> AudioCodecsMap =
            new Dictionary<AudioCodecs, AUDIOCODEC_TYPE>
            {
                { AudioCodecs.PCMU, AUDIOCODEC_TYPE.AUDIOCODEC_PCMU }, // G.711 U-Law
                { AudioCodecs.PCMA, AUDIOCODEC_TYPE.AUDIOCODEC_PCMA }, // G.711 A-law
                { AudioCodecs.G729, AUDIOCODEC_TYPE.AUDIOCODEC_G729 },
                { AudioCodecs.G722, AUDIOCODEC_TYPE.AUDIOCODEC_G722 },
                { AudioCodecs.GSM, AUDIOCODEC_TYPE.AUDIOCODEC_GSM },
                { AudioCodecs.Opus, AUDIOCODEC_TYPE.AUDIOCODEC_OPUS },
            };

        public static void SetupAudio(this SipClient sip, AudioInfo info, out int playDevice, out int recDevice)
        {
            var audio = (IAudioCapability)Platform.Current.GetCapability(PlatformCapabilityKind.Audio);

            string headset = info.Headset?.Value;
            playDevice = -1;
            if (!string.IsNullOrEmpty(headset))
            {
                playDevice = sip.IndexOfPlayoutDevice(headset);
            }
            // Fallback runs when no headset name is set or IndexOfPlayoutDevice returned a
            // negative index. The match is a case-insensitive substring, so a default named
            // "Speakers" matches a client entry "Speakers (USB)".
            if (audio != null && playDevice < 0)
            {
                var name = audio.EnumerateDevices(ActiveState.Active, AudioDeviceKind.Output).FirstOrDefault(f => f.IsDefault)?.Name;
                if (name != null)
                {
                    playDevice = sip.EnumeratePlayoutDevices().FindIndex(f => f.Contains(name, StringComparison.OrdinalIgnoreCase));
                }
            }

            string microphone = info.Microphone?.Value;
            recDevice = -1;
            if (!string.IsNullOrEmpty(microphone))
            {
                recDevice = sip.IndexOfRecordingDevice(microphone);
            }
            if (audio != null && recDevice < 0)
            {
                var name = audio.EnumerateDevices(ActiveState.Active, AudioDeviceKind.Input).FirstOrDefault(f => f.IsDefault)?.Name;
                if (name != null)
                {
                    recDevice = sip.EnumerateRecordingDevices().FindIndex(f => f.Contains(name, StringComparison.OrdinalIgnoreCase));
                }
            }

            // Keeps the configured order. For example, [PCMA, unmapped, Opus] becomes
            // [AUDIOCODEC_PCMA, AUDIOCODEC_OPUS].
            var codecs = info.Codecs.Select(s => AudioCodecsMap.GetValueOrDefault(s, AUDIOCODEC_TYPE.AUDIOCODEC_NONE))
                .Where(w => w != AUDIOCODEC_TYPE.AUDIOCODEC_NONE).ToArray();

            // A leftover -1, for example from FindIndex finding no match, becomes 0. This means
            // the out values handed back are never negative and the first device is used.
            playDevice = Math.Max(0, playDevice);
            recDevice = Math.Max(0, recDevice);
            // Each processing feature is switched on whenever its setting is anything other than
            // None.
            sip.SetupAudio(playDevice, recDevice, codecs,
                info.NoiseReduction != NoiseReduction.None,
                info.EchoCancellation != EchoCancellation.None,
                info.AutoGain != AutoGain.None);
        }
    }
}
