/*
 * Base type for event actions. Each subclass holds its own settings, and Execute runs the action
 * for one calculated event. ParseParameters fills placeholders such as {Call.RemoteTel} in a
 * user-entered string from the action object and the host, and passes QuoteArgument along for
 * quoting the inserted values.
 */
using System.Collections.Generic;
using System.Text;
using IXRIRIX.AddinHost;
using IXRIRIX.Common.Extensions;

namespace Addin.Events.Actions
{
    [System.Serializable]
    public abstract class ActionInfo
    {
        public ActionType ActionType { get; }

        protected ActionInfo(ActionType actionType)
        {
            ActionType = actionType;
        }
        public abstract void Execute(BaseEventsAddin addin, CalculatedActionObject actionObject);

        /// <summary>
        /// A null input string is treated as empty. When the part a placeholder reads from is
        /// absent, for example {Call.Id} with no call, the ?. chain yields null for it.
        /// </summary>
        protected string ParseParameters(string parameters, IAddinHost host, CalculatedActionObject obj)
        {
            var str = parameters.ToStringEmptyIfNull();

            return str.ReplaceAll(new Dictionary<string, string>
                {
                {"{Contact.ContactId}", obj.Contact?.Id },
                {"{Contact.DisplayName}", obj.Contact?.DisplayName },
                {"{Contact.EntriesFound}", obj.Crm?.EntriesFound.ToString() },
                {"{Contact.Integration}", obj.Crm?.AddinName },
                {"{Contact.SearchNumber}", obj.Crm?.SearchNumber },

                {"{Call.Duration}", obj.Call?.Duration.TotalSeconds.ToString("f0") },
                {"{Call.Start}", obj.Call?.StartTimeUtc.ToLocalTime().ToString() },
                {"{Call.State}", obj.Call?.CallState.ToString() },
                {"{Call.Scope}", "Call-Scope?"},
                {"{Call.Direction}", obj.Call?.Direction.ToString() },
                {"{Call.RemoteTel}", obj.Call?.RemoteParty?.DialString },
                {"{Call.RemoteTelE164}", obj.Call?.RemoteParty?.E164 },
                {"{Call.RemoteName}", obj.Call?.RemoteParty?.DisplayName },
                {"{Call.RemoteLocation}", obj.Call?.RemoteParty?.Location },
                {"{Call.LocalTel}", obj.Call?.LocalParty?.DialString },
                {"{Call.LocalName}", obj.Call?.LocalParty?.DisplayName },
                {"{Call.Id}", obj.Call?.Id },

                {"{Device.HookState}", host.HookState.ToString() },
                {"{Device.DndState}", host.IsDnd ? "ON" : "OFF" },

                {"{User.Availability.State}", obj.Availability.Availability.ToString() },
                {"{User.Availability.Text}", obj.Availability.AbsenceText },

                {"{Device.OwnerContact.Name}", host.OwnerContactExt?.DisplayName },
                {"{Device.OwnerContact.InternalTel}", host.OwnerContactInt?.DialString },
                {"{Device.OwnerContact.ExternalTel}", host.OwnerContactExt?.DialString },
                {"{Device.OwnerContact.LocationName}", host.OwnerContactExt?.Location },

                {"{Session.Connected}", "Session-Connected?"},

            }, QuoteArgument);
        }

        /// <summary>
        /// Wraps a value in double quotes so it reads back as one argument under the usual Windows
        /// command-line rules. Null gives an empty pair of quotes.
        /// </summary>
        private static string QuoteArgument(string value)
        {
            var sb = new StringBuilder("\"");
            var backslashes = 0;
            foreach (var ch in value ?? string.Empty)
            {
                if (ch == '\\')
                {
                    backslashes++;
                    continue;
                }

                // Backslashes only count before a quote, where they are doubled plus one so the
                // quote is escaped: a\"b becomes "a\\\"b". Anywhere else they are written back as
                // counted.
                sb.Append('\\', ch == '"' ? backslashes * 2 + 1 : backslashes);
                backslashes = 0;
                sb.Append(ch);
            }

            // Trailing backslashes are doubled so the closing quote stays unescaped: C:\dir\
            // becomes "C:\dir\\".
            sb.Append('\\', backslashes * 2);
            sb.Append('"');
            return sb.ToString();
        }
    }
}
