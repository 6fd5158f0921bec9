/*
 * Routes calls to a set of providers. The constructor indexes them by Id and forwards their
 * configuration and policy change events to optional callbacks. Each public method names a
 * branding key that lists, in order, the provider ids to use. It then either runs all matching
 * providers at once and merges their results, or tries them one after another until one succeeds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using IXRIRIX.Common;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Xsi.EventData;

namespace IXRIRIX.Domain {
    /// <summary>
    /// IProviders must not have circular dependencies!
    /// </summary>
    public sealed class ProviderHub {
        /// <summary>
        /// Keyed by provider Id. Branding keys hold lists of these ids.
        /// </summary>
        private readonly Dictionary<string, IProvider> _providers;

        public ProviderHub(IEnumerable<IProvider> providers, Action configurationChangedCallback = null, Action policyChangedCallback = null) {
            // The selector gets the providers that share one Id and keeps the first, so a
            // duplicate Id does not throw here.
            _providers = providers.ToSafeDictionary(d => d.Id, d => d.First());
            Logger.Debug("Enumerating providers:");
            foreach (var provider in _providers) {
                Logger.Debug($"\tProvider: {provider.Key}");
                // The event arguments are dropped; the callback only learns that some provider
                // changed. A provider that implements both interfaces is wired to both callbacks.
                if (configurationChangedCallback != null && provider.Value is IConfigurationProvider content) {
                    content.ConfigurationChanged += (sender, args) => { configurationChangedCallback(); };
                }

                if (policyChangedCallback != null && provider.Value is IPolicyProvider policyProvider) {
                    policyProvider.PoliciesChanged += (sender, args) => { policyChangedCallback(); };
                }
            }
        }

        public async Task<DeviceProfile[]> GetDeviceProfilesMerged(LoginCredentials creds) {
            // Each provider's array is first cut down to one profile per Id, keeping the first,
            // before it is added to the shared dictionary.
            var result = await ExecuteOnProviders<IProfileProvider, DeviceProfile[], Dictionary<string, DeviceProfile>>("ProviderProfileStringArray",
                (IProfileProvider provider) => provider.GetDeviceProfiles(creds),
                (dst, src) => dst.AddRange(src.ToSafeDictionary(d => d.Id, profiles => profiles.First())), true);
            return result.Values.ToArray();
        }

        private static readonly Dictionary<ConnectionMethod, string> ProviderMap = new Dictionary<ConnectionMethod, string> {
            { ConnectionMethod.Cti, "CtiXsiProvider" },
            { ConnectionMethod.Http, "HttpXsiProvider" },
            { ConnectionMethod.UcOne, "UcOneProvider" }
        };

        /// <summary>
        /// Execute callback on providers from environment.
        /// The getter will wait for all providers to terminate and call the mergeCallback with the results.
        /// </summary>
        private async Task<TVAlue> ExecuteOnProviders<TProvider, T, TVAlue>(string brandingKey, Func<TProvider, Task<T>> callback, Action<TVAlue, T> mergeCallback, bool checkLoginAdvancedOptions = false) where TProvider : IProvider where TVAlue : new() {
            string[] providerIds = null;
            // When the login options select an XSI connection method, that one provider replaces
            // the branding list entirely. Example: ConnectionMethod.Cti gives just
            // "CtiXsiProvider"; a method not in ProviderMap falls back to "HttpXsiProvider".
            if (checkLoginAdvancedOptions && UcEnvironment.LoginAdvancedOptions.HasFlag(LoginAdvancedOptions.XsiConnectionMethod)) {
                providerIds = new[] { ProviderMap.GetValueOrDefault(UcEnvironment.ConnectionMethod, "HttpXsiProvider") };
            }

            if (providerIds == null) {
                providerIds = Branding.Current.GetString(brandingKey).ToStringArray();
            }

            // Ids are looked up with the indexer, so an id listed in branding but not registered
            // throws KeyNotFoundException. Registered providers that do not implement TProvider
            // are skipped silently.
            var provs = providerIds.ToEnumerableWithNullCheck().Select(s => _providers[s]).OfType<TProvider>().ToArray();
            var tasks = provs.Select(callback).ToArray();
            // All providers run concurrently. If any task faults, the await rethrows and nothing
            // is merged.
            await Task.WhenAll(tasks);
            var result = new TVAlue();
            // Results are merged in the order the ids were listed, so a merge step that keeps
            // earlier values favours providers listed first.
            foreach (var t in tasks) {
                mergeCallback(result, t.Result);
            }

            return result;
        }

        private async Task<TResult> ExecuteOnProvidersFirstSuccessful<TProvider, TResult>(string brandingKey, Func<TProvider, Task<TResult>> callback) where TProvider : IProvider {
            var providerIds = Branding.Current.GetString(brandingKey).ToStringArray();
            var exceptions = new List<Exception>();
            // Providers are tried one at a time in branding order, skipping empty ids. The next
            // one is only started after the previous one has thrown.
            foreach (var p in providerIds.Where(w => !w.IsNullOrEmpty()).Select(s => _providers[s]).OfType<TProvider>()) {
                try {
                    return await callback(p);
                }
                catch (Exception ex) {
                    exceptions.Add(ex);
                }
            }

            // The AggregateException is thrown only when every candidate failed. With no matching
            // provider, the result is default, e.g. null.
            if (exceptions.Any()) {
                throw new AggregateException(exceptions);
            }

            return default;
        }

        /// <summary>
        /// The first notes provider wins. Chain of repsonsibility 
        /// </summary>
        public Task<INotesProvider> LoadNotesProvider(LoginCredentials creds, string partnerId) {
            // The returned provider has already been initialized. Later providers in the list are
            // not touched once one initializes without throwing.
            return ExecuteOnProvidersFirstSuccessful("ProviderNotesString", async (INotesProvider f) => {
                await f.InitializeNotes(creds, partnerId);
                return f;
            });
        }

        public Task<OsabDefinition[]> GetOsabDefinitions(LoginCredentials creds, string partnerId) {
            return ExecuteOnProvidersFirstSuccessful("ProviderOsabString", (IOsabProvider f) => f.GetOsabDefinitions(creds, partnerId));
        }

        public Task<IConfigurationProvider> LoadConfigurationProvider(LoginCredentials creds, string partnerId) {
            return ExecuteOnProvidersFirstSuccessful("ProviderConfigurationString", async (IConfigurationProvider f) => {
                await f.InitializeConfig(creds, partnerId);
                return f;
            });
        }

        /// <summary>
        /// Can call all instances.
        /// </summary>
        public Task SaveConfiguration() {
            // Every registered configuration provider is saved, not just the one returned by
            // LoadConfigurationProvider, and no branding list is consulted.
            var tasks = _providers.Values.OfType<IConfigurationProvider>().Select(s => s.SaveConfig()).ToArray();
            return Task.WhenAll(tasks);
        }

        public Task ChangePassword(LoginCredentials creds, string oldPassword, string newPassword) {
            // The bool result only adapts the call to the first-successful helper. Only the first
            // profile provider whose ChangePassword does not throw changes the password.
            return ExecuteOnProvidersFirstSuccessful("ProviderProfileStringArray", async (IProfileProvider provider) => {
                    await provider.ChangePassword(creds, oldPassword, newPassword);
                    return true;
                }
            );
        }


        public Task<UserProfile> GetUserProfileMerged(LoginCredentials creds) {
            return ExecuteOnProviders<IProfileProvider, UserProfile, UserProfile>("ProviderProfileStringArray",
                provider => provider.GetUserProfile(creds),
                (dst, src) => dst.MergeWith(src), true);
        }

        public async Task<Policy[]> GetPoliciesMerged(LoginCredentials creds, string partnerId) {
            var result = await ExecuteOnProviders<IPolicyProvider, Policy[], List<Policy>>("ProviderPolicyString",
                (IPolicyProvider provider) => provider.GetPolicies(creds, partnerId),
                (dst, src) => dst.AddRange(src), true);
            // Per PolicyFeature, any inactive policy beats active ones. Example: provider A
            // returns feature X active and provider B returns X inactive, so X ends up inactive.
            // Only if all are active is the first active one kept.
            return result.GroupBy(g => g.PolicyFeature).Select(s => s.FirstOrDefault(f => !f.IsActive) ?? s.First(f => f.IsActive)).ToArray();
        }

        public async Task<LoginCredentials> ProvideCredentials(LoginCredentials creds, string partnerId, bool auto, CancellationToken cancellationToken = default) {
            var res = await ExecuteOnProvidersFirstSuccessful("ProviderCredentialsString",
                (ICredentialsProvider2 provider) => provider.ProvideCredentials(new CredentialsProvider2Options(creds, partnerId) { Auto = auto, CancellationToken = cancellationToken }));
            // A null result means no ICredentialsProvider2 matched or one returned null. In that
            // case the same id list is tried again through the older ICredentialsProvider
            // interface.
            if (res != null) return res;

            return await ExecuteOnProvidersFirstSuccessful("ProviderCredentialsString",
                (ICredentialsProvider provider) => provider.ProvideCredentials(creds, partnerId, auto));
        }

        public async Task<License[]> GetLicensesMerged(LoginCredentials creds, string partnerId) {
            // This call leaves checkLoginAdvancedOptions false, so the branding list is always
            // used. Within each provider's array, duplicate keys are reduced to the entry with the
            // highest Value.
            var result = await ExecuteOnProviders<ILicenseProvider, License[], Dictionary<string, License>>("ProviderLicenseString",
                (ILicenseProvider provider) => provider.GetLicences(creds, partnerId),
                (dst, src) => dst.AddRange(src.ToSafeDictionary(d => d.Key, e => e.OrderBy(o => o.Value).Last())));
            return result.Values.ToArray();
        }
    }
}
