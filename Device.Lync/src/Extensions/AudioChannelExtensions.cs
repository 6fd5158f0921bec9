/*
 * Turns the audio channel's begin/end DTMF send into a task that starts sending at once and
 * completes when the send ends.
 */
using Microsoft.Lync.Model.Conversation.AudioVideo;
using System.Threading.Tasks;

namespace Device.Lync.Extensions
{
    public static class AudioChannelExtensions
    {
        public static Task SendDtmf(this AudioChannel ac, string tones)
        {
            return Task.Factory.FromAsync(ac.BeginSendDtmf(tones, null, null), ac.EndSendDtmf);
        }
    }
}
