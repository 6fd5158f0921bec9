/*
 * Starts a client conversation with the given modalities and participants, and returns a task that
 * yields its conversation window once the asynchronous start completes.
 */
using Microsoft.Lync.Model.Extensibility;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Device.Lync.Extensions
{
    public static class AutomationExtensions
    {
        public static Task<ConversationWindow> StartConversation(this Automation automation, AutomationModalities modalities, IEnumerable<string> participants)
        {
            // The typed null selects the overload that takes modality settings and passes no
            // settings.
            return Task.Factory.FromAsync(automation.BeginStartConversation(modalities, participants, (IEnumerable<KeyValuePair<AutomationModalitySettings, object>>)null, null, null), automation.EndStartConversation);
        }
    }
}
