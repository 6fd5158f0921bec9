/*
 * Runs one configured event action against the data gathered for an event. It first fills
 * placeholders such as {Call.RemoteTel} in the action's text from a table built out of the call,
 * contact, CRM result, user and host device state. It then opens a web page, starts a program,
 * sends an HTTP GET, shows a dialog or plays a sound. Each target gets its own filling rule: raw
 * text for dialogs, URL-escaped values for URLs and command-line escaping for program arguments.
 * The caller owns the current sound handle and passes it by reference, so a new sound can stop the
 * previous one and hand back its own handle.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Addin.Events.Actions;
using IXRIRIX.AddinHost;
using IXRIRIX.Common;
using IXRIRIX.Common.Addin.Events;
using IXRIRIX.Common.Analytics;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Platform;

namespace Addin.Events
{
    public static class ActionExecuter
    {
        /// <summary>
        /// Action types the switch below does not match do nothing. sound holds the handle of the
        /// sound last played for this trigger, or null, and only the sound action reads or changes
        /// it.
        /// </summary>
        public static void Execute(ActionInfo action, BaseEventsAddin addin, CalculatedActionObject obj, ref string sound)
        {
            void openWebPage(OpenWebPageActionInfo openWebPageAction)
            {
                var url = ParseUrl(openWebPageAction.Url, addin.AddinHost, obj);
                // Placeholder filling can leave a relative or malformed string. Anything that does
                // not parse as an absolute URI is dropped without opening the browser.
                if (Uri.TryCreate(url, UriKind.Absolute, out var uri))
                {
                    Platform.Current.OpenUrlInBrowser(uri.ToString());
                }
            }

            void runExternalProgram(RunExternalProgramActionInfo runExternalProgramAction)
            {
                if (!runExternalProgramAction.Program.IsNullOrEmpty())
                {
                    // Only the argument string is filled with placeholder values; the program path
                    // is passed unchanged.
                    Process.Start(runExternalProgramAction.Program, ParseArguments(runExternalProgramAction.Parameters, addin.AddinHost, obj));
                }
            }

            // Runs on a pool thread started by the switch and is never awaited, so every
            // exception, including a failed request, is caught and logged here because nothing
            // else would observe it.
            async Task runWebService(RunWebServiceActionInfo runWebServiceAction)
            {
                try
                {
                    var requestUri = ParseUrl(runWebServiceAction.Endpoint, addin.AddinHost, obj);
                    Logger.Debug($"RunWebServiceActionInfo {requestUri}");
                    using (var res = await addin.HttpClient.Value.GetAsync(requestUri).ConfigureAwait(false))
                    {
                        Logger.Debug($"Result of RunWebServiceActionInfo {requestUri}: {res.StatusCode}");
                        // The response body is read only in verbose mode; otherwise only the
                        // status code is logged.
                        if (UcEnvironment.Verbose && res.Content != null)
                        {
                            Logger.Debug($"{await res.ReadAsStringOrThrow().ConfigureAwait(false)}");
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error($"RunWebServiceActionInfo threw {ex}");
                }
            }

            void showMessageBox(ShowMessageBoxActionInfo showMessageBoxAction)
            {
                // The placeholders are filled on the calling thread before the UI call. The
                // returned task is not awaited, so Execute does not wait for the dialog.
                var msgData = ParseParameters(showMessageBoxAction.Parameters, addin.AddinHost, obj);
                UiContext.ExecuteUiNonblockingAsync(() =>
                {
                    Platform.Current.ShowInfoDialog("Event", msgData);
                    return Task.FromResult(true);
                });
            }

            // sound is passed explicitly because a local function cannot capture Execute's ref
            // parameter.
            void playSound(PlaySoundActionInfo playSoundAction, ref string sound)
            {
                try
                {
                    if (!sound.IsNullOrEmpty())
                    {
                        // can't play two sounds, so we cancel any playing...
                        addin.AddinHost.StopSound(sound);
                        sound = null;
                    }

                    if (!playSoundAction.FileName.IsNullOrEmpty())
                    {
                        // The host's return value becomes the new handle. An empty file name
                        // leaves sound null, so the action then only stops the previous sound.
                        sound = addin.AddinHost.PlaySound(playSoundAction.FileName);
                    }
                }
                catch (Exception ex)
                {
                    // Errors from stopping or playing are logged and not rethrown, so the caller's
                    // error path never sees sound failures.
                    Logger.Exception(ex);
                }
            }

            switch (action)
            {
                case OpenWebPageActionInfo openWebPageAction:
                    openWebPage(openWebPageAction);
                    break;

                case RunExternalProgramActionInfo runExternalProgramAction:
                    runExternalProgram(runExternalProgramAction);
                    break;

                case RunWebServiceActionInfo runWebServiceAction:
                    // An empty endpoint skips the request. A non-empty one is sent on a pool
                    // thread, and Execute returns without waiting for it.
                    if (!runWebServiceAction.Endpoint.IsNullOrEmpty())
                    {
#pragma warning disable
                        Task.Run(() => runWebService(runWebServiceAction));
                    }
#pragma warning restore
                    break;

                case ShowMessageBoxActionInfo showMessageBoxAction:
                    showMessageBox(showMessageBoxAction);
                    break;

                case PlaySoundActionInfo playSoundAction:
                    playSound(playSoundAction, ref sound);
                    break;
            }
        }

        private static string ParseParameters(string parameters, IAddinHost host, CalculatedActionObject obj)
        {
            var str = parameters.ToStringEmptyIfNull();
            // The placeholder table is rebuilt on every call, so the values reflect the host state
            // at the moment the action runs.
            return str.ReplaceAll(GetParameterValues(host, obj));
        }

        /// <summary>
        /// Like ParseParameters, but each inserted value is escaped as URL data.
        /// </summary>
        private static string ParseUrl(string parameters, IAddinHost host, CalculatedActionObject obj)
        {
            var str = parameters.ToStringEmptyIfNull();
            // A null value becomes empty before escaping, since Uri.EscapeDataString rejects null.
            // For example, a remote name "A B" is inserted as "A%20B".
            return str.ReplaceAll(GetParameterValues(host, obj).ToDictionary(p => p.Key, p => Uri.EscapeDataString(p.Value.ToStringEmptyIfNull())));
        }

        /// <summary>
        /// Fills placeholders in an argument string that follows Windows backslash-and-quote rules.
        /// It tracks whether the current position lies inside template quotes, so each inserted
        /// value can be escaped to come back as exactly its own text when the command line is
        /// split.
        /// </summary>
        private static string ParseArguments(string parameters, IAddinHost host, CalculatedActionObject obj)
        {
            var str = parameters.ToStringEmptyIfNull();
            var values = GetParameterValues(host, obj);
            var result = new StringBuilder();
            var quoted = false;
            var backslashes = 0;
            for (var i = 0; i < str.Length; i++)
            {
                // Only a '{' can start a placeholder. Every key ends in '}' and contains no other
                // '}', so at most one key can match at a position. Text like {Unknown} matches
                // nothing and is copied as is.
                var key = str[i] == '{' ? values.Keys.FirstOrDefault(k => string.CompareOrdinal(str, i, k, 0, k.Length) == 0) : null;
                if (key != null)
                {
                    var next = i + key.Length;
                    // The last flag tells EscapeArgument whether a template quote directly follows
                    // the placeholder, so trailing backslashes in the value are doubled and cannot
                    // escape that quote.
                    result.Append(EscapeArgument(values[key].ToStringEmptyIfNull(), quoted, next < str.Length && str[next] == '"'));
                    // Jumps to the key's last character so the loop's i++ lands just after it. The
                    // backslash run resets because the value's own backslashes were handled inside
                    // EscapeArgument.
                    i = next - 1;
                    backslashes = 0;
                    continue;
                }

                var c = str[i];
                // A quote after an odd number of backslashes is literal and does not toggle the
                // quoted state. Two backslashes then a quote toggle it, while three backslashes
                // then a quote do not.
                if (c == '"' && backslashes % 2 == 0)
                {
                    quoted = !quoted;
                }

                backslashes = c == '\\' ? backslashes + 1 : 0;
                result.Append(c);
            }

            return result.ToString();
        }

        private static string EscapeArgument(string value, bool quoted, bool beforeQuote)
        {
            // The value is wrapped in quotes only when it lies outside template quotes and
            // contains whitespace. An empty value outside quotes therefore adds nothing, not an
            // empty argument.
            var wrap = !quoted && value.Any(char.IsWhiteSpace);
            var result = new StringBuilder();
            var backslashes = 0;
            foreach (var c in value)
            {
                // Backslashes are counted rather than copied, because how many to emit depends on
                // the character that ends the run.
                if (c == '\\')
                {
                    backslashes++;
                    continue;
                }

                // Before a quote, a run of n backslashes becomes 2n+1, so the run survives and the
                // quote is literal; before any other character the run stays n. For example, a"b
                // becomes a\"b, and a\"b becomes a\\\"b.
                result.Append('\\', c == '"' ? backslashes * 2 + 1 : backslashes).Append(c);
                backslashes = 0;
            }

            // Trailing backslashes are doubled when a quote follows, whether the added wrapping
            // quote or a template quote. For example, My Dir\ outside quotes becomes "My Dir\\".
            result.Append('\\', wrap || beforeQuote ? backslashes * 2 : backslashes);
            return wrap ? $"\"{result}\"" : result.ToString();
        }

        /// <summary>
        /// A value is null wherever the related part of obj is missing, such as every call-derived
        /// entry when obj.Call is null. The parse methods turn those nulls into empty text.
        /// </summary>
        private static Dictionary<string, string> GetParameterValues(IAddinHost host, CalculatedActionObject obj)
        {
            // ReSharper disable InvokeAsExtensionMethod
            var dircionary = new Dictionary<string, string>
            {
                // contact information
                {"{Contact.ContactId}", obj.Contact?.Id},
                {"{Contact.DisplayName}", obj.Contact?.DisplayName},
                {"{Contact.EntriesFound}", obj.Crm?.EntriesFound.ToString()},
                {"{Contact.Integration}", obj.Crm?.AddinName},
                {"{Contact.SearchNumber}", obj.Crm?.SearchNumber},
                // local information
                {"{Call.Duration}", obj.Call?.Duration.TotalSeconds.ToString("f0")},
                {"{Call.Start}", obj.Call?.StartTimeUtc.ToLocalTime().ToString()},
                {"{Call.State}", obj.Call?.CallState.ToString()},
                {"{Call.Scope}", "Call-Scope?"},
                {"{Call.Direction}", obj.Call?.Direction.ToString()},
                {"{Call.RemoteTel}", obj.Call?.RemoteParty?.DialString},
                {"{Call.RemoteTelE164}", obj.Call?.RemoteParty?.E164},
                {"{Call.RemoteName}", obj.Call?.RemoteParty?.DisplayName},
                {"{Call.RemoteLocation}", obj.Call?.RemoteParty?.Location},
                {"{Call.LocalTel}", obj.Call?.LocalParty?.DialString},
                {"{Call.LocalName}", obj.Call?.LocalParty?.DisplayName},
                {"{Call.Id}", obj.Call?.Id},
                {"{Call.XsiExtTrackingId}", obj.Call?.CustomData?.GetValueOrDefault("XsiExtTrackingId")},
                {"{Call.XsiCallId}", obj.Call?.CustomData?.GetValueOrDefault("XsiCallId")},
                {"{Call.orig_callid}", obj.Call?.CustomData?.GetValueOrDefault("VelnoRelOrigCallId")},
                // local device
                {"{Device.HookState}", host.HookState.ToString()},
                {"{Device.DndState}", host.IsDnd ? "ON" : "OFF"},
                // local user
                {"{User.Availability.State}", obj.Availability.Availability.ToString()},
                {"{User.Availability.Text}", obj.Availability.AbsenceText},
                // owner
                {"{Device.OwnerContact.Name}", host.OwnerContactExt?.DisplayName},
                {"{Device.OwnerContact.InternalTel}", host.OwnerContactInt?.DialString},
                {"{Device.OwnerContact.ExternalTel}", host.OwnerContactExt?.DialString},
                {"{Device.OwnerContact.LocationName}", host.OwnerContactExt?.Location},
                {"{Session.Connected}", "Session-Connected?"}
            };
            // ReSharper restore InvokeAsExtensionMethod
            return dircionary;
        }
    }
}
