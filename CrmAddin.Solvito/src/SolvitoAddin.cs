/*
 * Launches an external program with the caller's telephone number whenever the host reports a
 * matching call change. Load reads the stored settings, raises an outdated settings version and
 * saves it, then subscribes CallChanged to a host event handler. Unload detaches and shuts down
 * that handler, so it relies on Load having run first. Each event must pass the configured filter,
 * have a known remote number and not repeat the last launch. Only then is the number cleaned and
 * handed to the program.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using CrmAddin.Common.Events;
using IXRIRIX.AddinHost;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Storage;
using IXRIRIX.Domain.Models;

namespace CrmAddin.Solvito
{
    [CrmAddinDescription(Author = "XY", Description = AddinDescription, WithEvents = true)]
    public sealed class SolvitoAddin : CrmAddinBase
    {
        private const string AddinDescription = ".SOLVITO";

        private readonly IAddinHost _host;
        private AddinHostEventHandler _eventHandler;

        internal SolvitoSettings Settings { get; private set; }

        public override string Description => AddinDescription;

        public SolvitoAddin(string id, IAddinHost host)
            : base(id) { _host = host; }

        public override ICrmConfiguration CreateConfiguration() { return new SolvitoConfig(this); }

        public override async Task Load(IKeyValueStorage storage)
        {
            await InitializeSettingsAsync(storage).ConfigureAwait(false);
            await UpgradeSettingsAsync().ConfigureAwait(false);

            _eventHandler = new AddinHostEventHandler(Description, _host);
            _eventHandler.CallChanged += CallChanged;
        }

        private async Task InitializeSettingsAsync(IKeyValueStorage storage)
        {
            // storage will be null when this method is called in the config
            // for the addin because we cannot obtain an IKeyValueStorage
            // instance, so we just set fresh new settings in that case.
            Settings = storage == null
                           ? new SolvitoSettings()
                           : await SolvitoSettings.LoadAsync(storage).ConfigureAwait(false);
        }

        private async Task UpgradeSettingsAsync()
        {
            // Settings saved before versioning have no Version in their JSON and load as 0, so 1 >
            // 0 here triggers a save that stamps the current version. Fresh settings already carry
            // CurrentVersion and skip this step.
            if (SolvitoSettings.CurrentVersion > Settings.Version)
            {
                Logger.Info($"Settings need to be upgraded, this may take a few seconds...");

                Settings.Version = SolvitoSettings.CurrentVersion;
                await Settings.Save().ConfigureAwait(false);
            }
        }

        public override Task Unload()
        {
            _eventHandler.CallChanged -= CallChanged;
            _eventHandler.Shutdown();
            return Task.CompletedTask;
        }

        private void CallChanged(object sender, MergedCallModel callData)
        {
            try
            {
                if (!EventHelper.PassesEventConfig(Settings, callData))
                {
                    Logger.Trace($"Ignoring {callData.Direction}/{callData.CallState} call event because it does not match the configured filter '{Settings.Direction.Substring(0, 3)}/{Settings.Scope.Substring(0, 3)}/{string.Join("|", Settings.CallTypes.Select(ct => ct.Substring(0, 3)))}'.");
                    return;
                }

                if (string.IsNullOrEmpty(callData.RemoteParty?.Number?.Tel))
                {
                    Logger.Trace("Ignoring event. Remote party telephone number is unknown.");
                    return;
                }

                // The key combines call id and number, so the Ringing and Connected events of the
                // same call produce only one launch. Only the last key is kept, so if another call
                // is popped in between, the first call can pop again.
                var popId = $"{callData.Id}, tel: {callData.RemoteParty.Number.Tel}";
                if (popId == _lastPop)
                {
                    Logger.Trace($"Ignoring event as we've already done a pop for {popId}");
                    return;
                }
                _lastPop = popId;

                // Keeps letters, digits, +, * and #, so "+49 (30) 1234-56" becomes "+4930123456"
                // and spaces or punctuation never reach the program's argument.
                var tel = new string(callData.RemoteParty.Number.Tel
                                             .Where(c => char.IsLetterOrDigit(c) || c == '+' || c == '*' || c == '#')
                                             .ToArray());

                Logger.Trace($"Running '\"{Settings.ExePath}\" {tel}'");
                Process.Start(Settings.ExePath, tel);
            }
            catch (Exception e)
            {
                // Failures, including a failed launch, are logged here instead of propagating into
                // the host's event handler.
                Logger.Exception(e);
            }
        }

        private string _lastPop;
    }
}
