using System;
using IXRIRIX.Common.Core;

namespace IXRIRIX.Domain.Managers
{
    // The session's configuration, with its change event passed on.
    public class ConfigManager : IConfigManager
    {
        private readonly UcSession _session;

        public ConfigManager(UcSession session)
        {
            _session = session;
            session.ConfigurationUpdated += (sender, args) => ConfigUpdated?.Invoke(this, System.EventArgs.Empty);
        }

        public ConfigurationBlob GetConfigurationBlob() => _session.GetConfigurationBlob();

        public event EventHandler ConfigUpdated;
    }
}
