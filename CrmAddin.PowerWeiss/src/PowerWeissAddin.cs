/*
 * Keeps a per-call text log for the current user while the addin is loaded. Load reads the
 * settings and raises an older stored Version to the current one. It then subscribes to the host's
 * call-change events, creates a temporary file and records that file's path in the registry. Each
 * call event that passes the configured filter and has a remote telephone number becomes one
 * comma-separated line in that file, unless its call id and number match the previous line's.
 * Unload detaches the handler and deletes the file.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Win32;
using IXRIRIX.AddinHost;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Storage;
using IXRIRIX.Domain.Models;
using CrmAddin.Common.Events;

namespace CrmAddin.PowerWeiss
{
    [CrmAddinDescription(Author = "Dev", Description = AddinDescription, WithEvents = true)]
    public sealed class PowerWeissAddin : CrmAddinBase
    {
        /// <summary>
        /// Path of the temporary log file; it stays null until Load runs.
        /// </summary>
        private string _CallLogFile;
        private const string AddinDescription = "PowerWeiss";
        private readonly IAddinHost _host;
        private AddinHostEventHandler _eventHandler;

        public override string Description
        {
            get { return AddinDescription; }
        }

        internal PowerWeissSettings Settings
        { get; private set; }

        public PowerWeissAddin(string id, IAddinHost host) : base(id)
        {
            _host = host;
        }

        public override ICrmConfiguration CreateConfiguration()
        {
            return new PowerWeissConfig(this);
        }

        public override async Task Load(IKeyValueStorage storage)
        {
            // Settings must exist before the upgrade step, which reads Settings.Version, and
            // before events arrive, since CallChanged reads Settings.
            await InitializeSettingsAsync(storage).ConfigureAwait(false);

            await UpgradeSettingsAsync().ConfigureAwait(false);

            _eventHandler = new AddinHostEventHandler(Description, _host);
            _eventHandler.CallChanged += CallChanged;

            // GetTempFileName creates an empty file on disk and returns its path, so the file
            // exists before any line is appended.
            _CallLogFile = Path.GetTempFileName();

            // Stores the log path in the current user's hive under the value name
            // PowerweissLogFile.
            Registry.SetValue(@"HKEY_CURRENT_USER\software\Galnotec\UC", "PowerweissLogFile", _CallLogFile, RegistryValueKind.String);
        }

        private async Task InitializeSettingsAsync(IKeyValueStorage storage)
        {
            Settings = storage == null
                         ? new PowerWeissSettings()
                         : await PowerWeissSettings.LoadAsync(storage).ConfigureAwait(false);
        }

        private async Task UpgradeSettingsAsync()
        {
            // Fresh settings skip this, because Version starts at CurrentVersion. Stored JSON with
            // a lower or missing Version, for example 0 against 1, is raised to the current
            // version and written back.
            if (PowerWeissSettings.CurrentVersion > Settings.Version)
            {
                Logger.Info("Settings need to be upgraded, this may take a few seconds...");
                Settings.Version = PowerWeissSettings.CurrentVersion;
                await Settings.Save()
                              .ConfigureAwait(false);
            }
        }

        public override Task Unload()
        {
            // Unsubscribes, shuts the handler down and clears the field, so a second Unload does
            // nothing here.
            var eh = _eventHandler;
            if (eh != null)
            {
                eh.CallChanged -= CallChanged;
                eh.Shutdown();
                _eventHandler = null;
            }

            // A failed delete is logged and not thrown, so Unload still completes.
            try
            {
                if (File.Exists(_CallLogFile))
                {
                    File.Delete(_CallLogFile);
                }
            }
            catch (Exception ex)
            {
                Logger.Exception(ex);
            }

            return Task.CompletedTask;
        }

        private void CallChanged(object sender, MergedCallModel callData)
        {
            try
            {
                if (!EventHelper.PassesEventConfig(Settings, callData))
                {
                    // Each filter value is cut to its first three characters, so the default
                    // settings print as "All/All/Rin|Con".
                    Logger.Trace($"Ignoring {callData.Direction}/{callData.CallState} call event because it does not match the configured filter '{Settings.Direction.Substring(0, 3)}/{Settings.Scope.Substring(0, 3)}/{string.Join("|", Settings.CallTypes.Select(ct => ct.Substring(0, 3)))}'.");
                    return;
                }

                if (string.IsNullOrEmpty(callData.RemoteParty?.Number?.Tel))
                {
                    Logger.Trace($"Ignoring event. Remote party telephone number is unknown.");
                    return;
                }

                // The deduplication key is the call id plus the number. Ringing and then Connected
                // for the same call therefore yield only one line, while a new call from the same
                // number still gets its own.
                string templateForPop = callData.Id + ", tel: " + callData.RemoteParty.Number.Tel;

                if (templateForPop == _lastPop)
                {
                    Logger.Trace("Ignoring event as we've already done a pop for " + templateForPop);
                    return;
                }

                _lastPop = templateForPop;
                // Line format is "<Id>,dd/MM/yyyy HH:mm:ss,<Tel>,<direction>", with the start time
                // converted to local time.
                string line = callData.Id + ",";
                line += callData.StartTimeUtc.ToLocalTime()
                               .ToString("dd/MM/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture) + ",";
                line += callData.RemoteParty.Number.Tel + ",";
                // Every direction other than Outgoing is written as INCOMING.
                line += callData.Direction == CallDirection.Outgoing
                            ? "OUTGOING" : "INCOMING";

                File.AppendAllText(_CallLogFile, line + "\r\n");

            }
            catch (Exception ex)
            {
                // Exceptions are logged and not rethrown, so a bad event does not escape into the
                // host's event dispatch.
                Logger.Exception(ex);
            }
        }

        /// <summary>
        /// Prevents writing the same call and number twice in a row.
        /// </summary>
        private string _lastPop = "";
    }


}
