using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using IXRIRIX.Common.Addin;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Logging;

namespace IXRIRIX.Domain.Managers
{
    // Loads each add-in that the configuration enables, with its saved configuration string, and unloads the others.
    public class AddinManager : IAddinManager
    {
        private readonly UcSession _session;
        private readonly IAddin[] _addins;
        private readonly SemaphoreSlim _lock = new SemaphoreSlim(1, 1);
        private readonly Dictionary<string, string> _loaded = new Dictionary<string, string>();

        public AddinManager(UcSession session, IEnumerable<IAddin> addins)
        {
            _session = session;
            _addins = addins.ToArray();
            _session.LoggedIn += (s, e) => Task.Run(Apply);
            _session.ConfigurationUpdated += (s, e) => Task.Run(Apply);
            if (_session.IsLoggedIn)
                Task.Run(Apply);
        }

        public IAddin FindAddinById(string id) => _addins.FirstOrDefault(f => f.Id == id);

        // Enabled when the configuration has an enabled entry for it and branding does not turn it off.
        public AddinEnabledState CheckAddinState(IAddin addin)
        {
            if (Branding.General.GetDisabledAddins().Contains(addin.Id))
                return AddinEnabledState.Disabled;
            var blob = _session.GetConfigurationBlob().Addins;
            return blob.TryGetValue(addin.Id, out var a) && a.Enabled ? AddinEnabledState.Enabled : AddinEnabledState.Disabled;
        }

        private async Task Apply()
        {
            await _lock.WaitAsync();
            try
            {
                var cfg = _session.GetConfigurationBlob().Addins;
                foreach (var addin in _addins)
                {
                    cfg.TryGetValue(addin.Id, out var blob);
                    var enabled = blob != null && CheckAddinState(addin) == AddinEnabledState.Enabled;
                    var config = enabled ? blob.Configuration ?? "" : null;
                    var was = _loaded.TryGetValue(addin.Id, out var old);
                    if (was && old == config) continue;
                    try
                    {
                        if (was)
                        {
                            _loaded.Remove(addin.Id);
                            await addin.Unload();
                        }
                        if (enabled)
                        {
                            await addin.Load(config);
                            _loaded[addin.Id] = config;
                            Logger.Info($"Add-in {addin.Id} loaded");
                        }
                    }
                    catch (Exception e)
                    {
                        Logger.Exception(e);
                    }
                }
            }
            finally
            {
                _lock.Release();
            }
        }
    }
}
