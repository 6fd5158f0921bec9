/*
 * Provider of key/value configuration items. It is initialized from login credentials and a
 * partner id. Items are then read or added by key with an optional default, and changes are saved
 * or discarded. It exposes a ConfigurationChanged event.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace IXRIRIX.Common.Core
{
	public interface IConfigurationProvider : IProvider
	{
		KeyValueItem GetOrAddItem(string key, string defaultValue = null);
		Task InitializeConfig(LoginCredentials creds, string partnerId);
		IEnumerable<KeyValueItem> Items { get; }
		Task SaveConfig();
		Task DiscardChanges();
		event EventHandler ConfigurationChanged;
	}
}
