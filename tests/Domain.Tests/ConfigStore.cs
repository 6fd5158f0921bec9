using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using IXRIRIX.Common.Core;

namespace Domain.Tests
{
    // The configuration store that the branding names (in the product a profile server keeps it): kept in memory here, so
    // the settings the tests save reach the session's configuration and its ConfigurationUpdated listeners.
    public class ConfigStore : IConfigurationProvider
    {
        private readonly KeyValueItemDictionary _items = new KeyValueItemDictionary();

        public string Id => nameof(ConfigStore);

        public IEnumerable<KeyValueItem> Items => _items.Values;

        public event EventHandler ConfigurationChanged;

        public KeyValueItem GetOrAddItem(string key, string defaultValue = null) => _items.GetOrAddItem(key, defaultValue);

        public Task InitializeConfig(LoginCredentials creds, string partnerId) => Task.CompletedTask;

        public Task SaveConfig() => Task.CompletedTask;

        public Task DiscardChanges()
        {
            _items.DiscardChanges();
            return Task.CompletedTask;
        }
    }
}
