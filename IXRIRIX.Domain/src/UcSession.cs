/*
 * Holds one user's signed-in session. It drives login through a provider hub, loads the user's
 * profile, policies, licenses, device profiles, configuration, notes and OSAB definitions, and
 * answers feature checks from what was loaded. Login refills the analytics default properties and
 * hands off to DoLogin. DoLogin obtains credentials under an optional branding timeout, binds the
 * caches to the username, then loads in a fixed order: profile, policies, licenses, the login
 * permission check, then four loads in parallel. The profile, device profile, policy and license
 * loaders fall back to the session cache when a provider call fails. Any login failure runs
 * Logout, which saves configuration, unloads devices and clears IsLoggedIn.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using IXRIRIX.Common;
using IXRIRIX.Common.Analytics;
using IXRIRIX.Common.Application;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Consts;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Json;
using IXRIRIX.Common.Localization;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Preferences;
using IXRIRIX.Common.Storage;
using IXRIRIX.Common.Utils;
using IXRIRIX.Domain.Blobs;
using IXRIRIX.Domain.EventArgs;
using Platform = IXRIRIX.Common.Platform.Platform;

namespace IXRIRIX.Domain
{
    /// <summary>
    /// One instance per session object. The caches and timer it owns are released only by Dispose,
    /// not by Logout.
    /// </summary>
    public sealed class UcSession : IDisposable
    {
        /// <summary>
        /// Created by StartAnalytics after each successful login and disposed in Dispose.
        /// </summary>
        private System.Timers.Timer _analyticsTimer;

        /// <summary>
        /// Thrown by the loaders when the provider call fails and the session cache has no earlier
        /// value to fall back on.
        /// </summary>
        private const string NoResponseMessage = "There was no response from the server";

        /// <summary>
        /// The provider hub is given OnConfigurationChanged and OnPolicyChanged as callbacks. The
        /// three caches are created here but are tied to a username only in Initialize during
        /// login. PeerHub shares the same DeviceHub, and MergedCallHub receives this session.
        /// </summary>
        public UcSession(IEnumerable<IProvider> providers, IKeyValueStorageFactory storageFactory = null)
        {
            // A fresh GUID in "N" format, 32 hex digits without hyphens. It is fixed for the
            // lifetime of this object, not renewed per login.
            SessionId = Guid.NewGuid().ToString("N");
            ProviderHub = new ProviderHub(providers, OnConfigurationChanged, OnPolicyChanged);
            UcSessionCache = new Cache("UcSession", storageFactory);
            PeerCache = new Cache("Peers", storageFactory);
            PeerProfileCache = new Cache("PeerProfiles", storageFactory);
            DeviceHub = new DeviceHub();
            PeerHub = new PeerHub(DeviceHub);
            MergedCallHub = new MergedCallHub(this);
        }

        public ProviderHub ProviderHub { get; }

        /// <summary>
        /// Stores the "UserProfile", "DeviceProfiles", "Licences" and "Policies" entries used as
        /// fallbacks when providers fail.
        /// </summary>
        private Cache UcSessionCache { get; }
        public Cache PeerCache { get; }
        public Cache PeerProfileCache { get; }

        public PeerHub PeerHub { get; }
        public MergedCallHub MergedCallHub { get; }
        public DeviceHub DeviceHub { get; }

        /// <summary>
        /// Only these four features are gated by license in HasLicense. Every other feature passes
        /// the license part of CheckFeature.
        /// </summary>
        private readonly ControlledFeature[] CheckLicenseFeatures = new[]
        {
            ControlledFeature.ConsultTransfer,
            ControlledFeature.AttendedTransfer,
            ControlledFeature.DirectTransfer,
            ControlledFeature.CallConference,
        };

        /// <summary>
        /// Raised after each successful LoadPolicies, including when the policies came from the
        /// cache.
        /// </summary>
        public event EventHandler PoliciesUpdated;
        /// <summary>
        /// Set by ParseLicensesFeatures from the license packs, or from the branding default when
        /// no pack gives a positive value.
        /// </summary>
        public int MaxCrmAddins { get; private set; }

        public string SessionId { get; }

        public ControlledFeature[] LicenseFeatures { get; private set; }

        public string[] LicenseCrmAddins { get; private set; }

        /// <summary>
        /// True when any licensed CRM add-in entry is the wildcard "*". A null LicenseCrmAddins
        /// gives false.
        /// </summary>
        public bool IsAllCrmAddins => LicenseCrmAddins?.ToEnumerableWithNullCheck().Any(a => a.Equals("*")) ?? false;

        /// <summary>
        /// Positive Value marks a license as held. This array can include the branding dummy
        /// license ahead of the provider licenses.
        /// </summary>
        public License[] Licences { get; private set; }

        public string PartnerId { get; private set; }

        public Policy[] Policies { get; private set; }

        public DeviceProfile[] DeviceProfiles { get; private set; }

        public IConfigurationProvider ConfigurationProvider { get; private set; }

        /// <summary>
        /// Assigned at the start of Initialize and passed by every loader to the provider hub.
        /// Unlike ResolvedCredentials, it is set even when login later fails.
        /// </summary>
        public LoginCredentials Credentials { get; private set; }

        public UserProfile UserProfile { get; private set; }

        public event EventHandler<LoggedEventArgs> LoggedIn;

        /// <summary>
        /// Prefers the licensing username over the plain username. Before any successful login,
        /// ResolvedCredentials is null and Username stays null. Licenses lists the keys of licenses
        /// whose Value is above zero.
        /// </summary>
        public CrmVersionCheckInfo CreateCrmVersionCheckInfo()
        {
            string username = ResolvedCredentials?.LicensingUsername ?? ResolvedCredentials?.Username;
            return new CrmVersionCheckInfo
            {
                ProductCode = UcEnvironment.ProductCode,
                ProductName = Branding.Current.TryGetStringOrDefault("ProductNameString"),
                Version = UcEnvironment.Version,
                Username = username,
                Platform = Common.Platform.Platform.Current.Kind.ToString(),
                Licenses = Licences.ToEnumerableWithNullCheck().Where(w => w.Value > 0).Select(s => s.Key).ToArray(),
            };
        }

        /// <summary>
        /// Becomes true only at the end of DoLogin and false in Logout's finally block.
        /// OnPolicyChanged ignores provider changes while it is false.
        /// </summary>
        public bool IsLoggedIn { get; private set; }

        /// <summary>
        /// Set only after every load in DoLogin succeeded. It may differ from the credentials
        /// passed to Login when providers returned replacement credentials.
        /// </summary>
        public LoginCredentials ResolvedCredentials { get; private set; }

        /// <summary>
        /// On any failure the error is logged, Logout runs through Die, and the original exception
        /// is rethrown to the caller. A UserFriendlyException is logged as its message only,
        /// without a stack trace.
        /// </summary>
        public async Task Login(LoginCredentials creds, bool auto, bool raiseLoggedIn = true)
        {
            try
            {
                // Clearing first drops values such as UsernameHash left by a previous login.
                // DoLogin adds UsernameHash again once the credentials are known.
                Analyst.DefaultProps.Clear();
                Analyst.DefaultProps
                    .AddInlineIfNotDefault("AccessCode", UcEnvironment.ProductCodeOrOverride)
                    .AddInlineIfNotDefault("Platform", UcEnvironment.PbxPlatform)
                    .AddInlineIfNotDefault("Environment", UcEnvironment.Environment)
                    .AddInlineIfNotDefault("Brand", Branding.Login.PartnerId.Value)
                    .AddInlineIfNotDefault("DirectoryMode", UcEnvironment.DirectoryMode.ToString());

                await DoLogin(creds, auto, raiseLoggedIn);
            }
            catch (Exception ex)
            {
                if (ex is UserFriendlyException ufe)
                    Logger.Error(ufe.Message);
                else
                    Logger.Exception(ex);
                
                // Runs Logout even when loading stopped halfway, so devices are unloaded and
                // IsLoggedIn is false before the exception reaches the caller.
                await Die();
                
                throw;
            }
        }

        private Task Die()
        {
            return Logout();
        }

        /// <summary>
        /// The order matters. Credentials come first, then Initialize binds caches and Credentials,
        /// and then the loaders that read Credentials run.
        /// </summary>
        private async Task DoLogin(LoginCredentials creds, bool auto, bool raiseLoggedIn = true)
        {
            Logger.Trace($"{nameof(creds)}: {creds}");
            Logger.Debug("Providing credentials");
            
            try
            {
                // The token source both cancels the provider call and, through WhenCanceled,
                // yields a task that wins the race when the timeout fires. With AuthTimeoutSeconds
                // of 0 or less no timer is set, and only the provider call can end the race.
                // Example: a value of 120 makes ctTask complete after 120 seconds if the providers
                // have not answered.
                using (var ct = new CancellationTokenSource())
                {
                    if (Branding.Behaviour.AuthTimeoutSeconds.Value > 0)
                    {
                        ct.CancelAfter(TimeSpan.FromSeconds(Branding.Behaviour.AuthTimeoutSeconds.Value));
                    }

                    var ctTask = ct.Token.WhenCanceled();
                    var credsTasks = ProviderHub.ProvideCredentials(creds, 
                        Branding.Login.PartnerId.Value, auto, ct.Token);

                    // If the provider task faults, WhenAny returns it and the await below rethrows
                    // its exception.
                    var resTask = await Task.WhenAny(ctTask, credsTasks);
                    if (resTask == ctTask)
                        throw new AuthenticationTimeoutException();

                    var newCreds = await credsTasks;

                    // A null result from the providers keeps the credentials that were passed in.
                    if (newCreds != null)
                        creds = newCreds;
                }
            }
            catch (AuthenticationTimeoutException)
            {
                throw new UserFriendlyException($"You didn’t complete the authentication within {Branding.Behaviour.AuthTimeoutSeconds.Value} seconds. Please try again.");
            }

            // The analytics user is the raw username, while the default properties carry its
            // SHA-256 hash so later events include it.
            Analyst.Current.SetUser(creds.Username);
            Analyst.DefaultProps["UsernameHash"] = HashUtils.Sha256String(creds.Username);
            Analyst.Current.TrackEvent("UcSession.Login.Start",
                DictionaryUtils.CreateStringDictionary()
                    .AddInline("IsPushPrefferredEnpointEnabled", Branding.Behaviour.PushPreferredEndpoint.Value.ToString())
                    .AddInline("IsImportEvents", Branding.Other.ImportEvents.Value.ToString())
                    .AddInline("IsDialpadEnabled", Branding.General.DialpadEnabled.Value.ToString())
                    .AddInline("XsiAlldevicesEnabled", Branding.Xsi.AllDevicesEndpoint.Value.ToString())
                    .AddInline("IsBehaviorAutoConsultHold", Branding.Behaviour.AutoConsultHold.Value.ToString())
                    .AddInline("IsCallbackEmailEnabled", Branding.General.CallbackEmailEnabled.Value.ToString())
                    .AddInline("IsHeadsetAddinEnabled", Branding.General.HeadsetAddinEnabled.Value.ToString()));

            Logger.Debug("Initializing session");
            // Must run before the loaders. It sets Credentials and rejects an empty username
            // before any provider is asked for data.
            await Initialize(creds);

            Logger.Debug("Loading user profile");
            await LoadUserProfiles();

            Logger.Debug("Loading device policies");
            // Policies and licenses must both be loaded before the check below, because
            // CheckFeature reads Policies and LicenseFeatures.
            await LoadPolicies();

            Logger.Debug("Loading licenses");
            await LoadLicenses();

            // AlwaysAllowLogin is not in CheckLicenseFeatures, so for it CheckFeature reduces to
            // the policy check. No matching policy, or policy checking turned off, lets the user
            // in. An inactive policy blocks login unless branding AlwaysAllowLogin is set.
            bool canLogin = CheckFeature(ControlledFeature.AlwaysAllowLogin) ||
                            Branding.License.AlwaysAllowLogin.Value;

            if (!canLogin)
            {
                Analyst.Current.TrackEvent("UcSession.Login.Failed");
                throw new UserFriendlyException("You do not have permission to login. Please speak to your administrator for more information.");
            }

            // The four loads run in parallel. If any fails, awaiting WhenAll throws after all have
            // finished, and Login then logs out. LoadOsabs returns at once when branding names no
            // OSAB provider.
            await Task.WhenAll(
                LoadDeviceProfiles(),
                LoadConfiguration(),
                LoadNotes(),
                LoadOsabs());

            Analyst.Current.TrackEvent("UcSession.Login.Success");
            Logger.Debug("Loading done");

            IsLoggedIn = true;
            ResolvedCredentials = creds;

            // A new hourly timer is created on every successful DoLogin.
            StartAnalytics();
            
            // Passing false lets the caller raise the event later through RaiseLoggedIn.
            if (raiseLoggedIn)
                RaiseLoggedIn();
        }

        /// <summary>
        /// The interval of 3.6e+6 milliseconds is one hour, and AutoReset repeats it. Each tick
        /// reports the local hour of the day and the whole hours since start. Example: started at
        /// 09:15, a tick at 11:15 sends HourOfTheDay 11 and HoursSinceStarted 2.
        /// System.Timers.Timer raises Elapsed on a thread-pool thread.
        /// </summary>
        private void StartAnalytics()
        {
            _analyticsTimer = new System.Timers.Timer();
            _analyticsTimer.Interval = 3.6e+6;
            _analyticsTimer.AutoReset = true;
            var startTime = DateTime.Now;
            _analyticsTimer.Elapsed += (sender, args) =>
            {
                // The cast truncates toward zero, so 1.9 hours is reported as 1.
                int hours = (int)((DateTime.Now - startTime).TotalHours);
                int hourOfTheDay = DateTime.Now.Hour;
                Analyst.Current.TrackEvent(
                    "UcSession.Hourly",
                    DictionaryUtils.CreateStringDictionaryAndAdd("HourOfTheDay", hourOfTheDay.ToString())
                        .AddInline("HoursSinceStarted", hours.ToString()));
            };
                
            _analyticsTimer.Start();
        }

        /// <summary>
        /// Passes ResolvedCredentials, which is null if no login has completed yet.
        /// </summary>
        public void RaiseLoggedIn()
        {
            LoggedIn?.Invoke(this, new LoggedEventArgs(ResolvedCredentials));
        }

        /// <summary>
        /// Features outside CheckLicenseFeatures always pass. With UcEnvironment.CheckLicense off,
        /// every feature passes. Otherwise the feature must appear in LicenseFeatures, and a null
        /// LicenseFeatures gives false.
        /// </summary>
        private bool HasLicense(ControlledFeature licenseFeature)
        {
            if (!CheckLicenseFeatures.Contains(licenseFeature))
                return true;

            return UcEnvironment.CheckLicense ? (LicenseFeatures?.Any(a => a == licenseFeature)).GetValueOrDefault() : true;
        }

        /// <summary>
        /// With policy checking off, every feature passes. Otherwise the first policy for the
        /// feature decides through IsActive. A feature with no policy passes, except
        /// OthersCallerId, which takes the branding default.
        /// </summary>
        private bool HasPolicy(ControlledFeature policyFeature)
        {
            if (!UcEnvironment.CheckPolicy)
                return true;

            var policy = Policies?.FirstOrDefault(a => a.PolicyFeature == policyFeature);
            if (policy == null)
            {
                switch (policyFeature)
                {
                    case ControlledFeature.OthersCallerId:
                        return Branding.General.DefaultPolicyOthersCalls.Value;
                }
                return true;
            }

            return policy.IsActive;
        }

        /// <summary>
        /// A null ConfigurationProvider counts as a successful save. Failures are logged and not
        /// rethrown. Because success is set before the analysis, an error while analysing does not
        /// produce the Save.Failed event.
        /// </summary>
        private async Task SaveConfiguration()
        {
            bool success = false;
            try
            {
                await (ConfigurationProvider?.SaveConfig() ?? Task.CompletedTask);
                success = true;
                
                var dict = AnalyzeConfiguration();
                Analyst.Current.TrackEvent("UcSession.Configuration.Saved", dict);
            }
            catch (Exception e)
            {
                Logger.Exception(e);
            }
            finally
            {
                if (!success)
                    Analyst.Current.TrackEvent("UcSession.Configuration.Save.Failed");
            }
        }

        /// <summary>
        /// Joins every configuration item into "key = value" lines and counts case-insensitive
        /// occurrences of three call placeholders. Only counts above zero are added. Example: a
        /// value containing "{call.xsicallid}" twice yields "Call.XsiCallId" = "2".
        /// </summary>
        private Dictionary<string, string> AnalyzeConfiguration()
        {
            var dict = DictionaryUtils.CreateStringDictionary();

            StringBuilder sb = new StringBuilder();

            if (ConfigurationProvider != null)
                foreach (var item in ConfigurationProvider.Items.ToEnumerableWithNullCheck())
                {
                    sb.AppendLine(item.Key + " = " + item.Value);
                }

            var cfg = sb.ToString();

            var callIdCount = cfg.AllIndexesOf("{Call.XsiCallId}", StringComparison.OrdinalIgnoreCase).Count();
            var extTrackingId = cfg.AllIndexesOf("{Call.XsiExtTrackingId}", StringComparison.OrdinalIgnoreCase).Count();
            var origCallCount = cfg.AllIndexesOf("{Call.orig_callid}", StringComparison.OrdinalIgnoreCase).Count();

            if (origCallCount > 0)
                dict.Add("Call.orig_callid", origCallCount.ToString());

            if (callIdCount > 0)
                dict.Add("Call.XsiCallId", callIdCount.ToString());

            if (extTrackingId > 0)
                dict.Add("Call.XsiExtTrackingId", extTrackingId.ToString());

            return dict;
        }

        /// <summary>
        /// Wraps SaveConfiguration in Task.WhenAll, so the caller waits on every save this method
        /// starts.
        /// </summary>
        private Task Save()
        {
            Logger.Trace();

            return Task.WhenAll(
                SaveConfiguration());
        }

        /// <summary>
        /// resetAll is passed straight to DeviceHub.UnloadDevices. Save errors are logged and
        /// swallowed. Devices are unloaded and IsLoggedIn is cleared even when saving fails. The
        /// analytics timer and caches stay in place until Dispose.
        /// </summary>
        public async Task Logout(bool resetAll = true)
        {
            Logger.Trace();

            try
            {
                Analyst.Current.TrackEvent("UcSession.Logout");
                await Save();
            }
            catch (Exception e)
            {
                Logger.Exception(e);
            }
            finally
            {
                await DeviceHub.UnloadDevices(resetAll);
                IsLoggedIn = false;
            }
        }

        /// <summary>
        /// An AuthoritiveFailureException removes the cached profile and rethrows, so a refused
        /// login cannot continue on cached data. Any other error falls back to the cached profile,
        /// or throws the no-response message when none is cached.
        /// </summary>
        private async Task LoadUserProfiles()
        {
            Logger.Trace();

            bool success = false;
            try
            {
                UserProfile = await ProviderHub.GetUserProfileMerged(Credentials);
                var prefs = Preferences.Default;
                // These Tapi preferences are written only on a fresh provider result. The cache
                // fallback below leaves them as they were.
                prefs.SetString((PreferencesKey)"Tapi.DeviceName", UserProfile?.Name);
                prefs.SetString((PreferencesKey)"Tapi.DeviceNumber", UserProfile?.InternalTel);

                UcSessionCache.Update("UserProfile", UserProfile);
                success = true;
            }
            catch (AuthoritiveFailureException)
            {
                UcSessionCache.Remove("UserProfile");
                throw;
            }
            catch (Exception e)
            {
                Logger.Exception(e);
                if (UcSessionCache.TryGetValue("UserProfile", out object cache))
                {
                    Logger.Debug("Using cached user profile");
                    UserProfile = (UserProfile) cache;
                    success = true;
                }
                else
                {
                    throw new UserFriendlyException(NoResponseMessage);
                }
            }
            finally
            {
                if (!success)
                    Analyst.Current.TrackEvent("UcSession.LoadUserProfiles.Failed");
            }
        }

        /// <summary>
        /// Follows the same fetch, cache and fallback pattern as LoadUserProfiles, without the
        /// authoritative-failure case. The finally block logs each profile as "Id: DeviceClass -
        /// DeviceType".
        /// </summary>
        private async Task LoadDeviceProfiles()
        {
            Logger.Trace();
            
            Logger.Info("Loading devices profiles...");

            bool success = false;
            try
            {
                DeviceProfiles = await ProviderHub.GetDeviceProfilesMerged(Credentials);
                UcSessionCache.Update("DeviceProfiles", DeviceProfiles);
                
                success = true;
            }
            catch (Exception e)
            {
                Logger.Exception(e);
                if (UcSessionCache.TryGetValue("DeviceProfiles", out object cache))
                {
                    Logger.Debug("Using cached device profiles");
                    DeviceProfiles = (DeviceProfile[]) cache;
                    success = true;
                }
                else
                {
                    throw new UserFriendlyException(NoResponseMessage);
                }
            }
            finally
            {
                if (!success)
                    Analyst.Current.TrackEvent("UcSession.LoadDeviceProfiles.Failed");
                
                if (success)
                    Logger.Info($"Device profiles loaded: {string.Join(", ", (DeviceProfiles).Select(s => $"{s.Id}: {s.DeviceClass} - {s.DeviceType}"))}");
                else
                    Logger.Warning("Failed to load device profiles");
            }
        }

        /// <summary>
        /// Builds the license list: an optional branding dummy first, then provider licenses. It
        /// enforces the branding valid-license list and may ask whether to continue a trial. On
        /// errors it either keeps the dummy, raises the purchase-URL error, or falls back to the
        /// cache.
        /// </summary>
        private async Task LoadLicenses()
        {
            Logger.Trace();
            
            bool success = false;
            var lic = new List<License>();

            // When this branding string is non-empty, a License built from it and the number 1 is
            // added first. It also changes error handling below, because any non-authoritative
            // error is then swallowed.
            var dummy = Branding.Current.TryGetStringOrDefault("BehaviorUseDummyLicenseString");
            PartnerId = Branding.Login.PartnerId.Value;

            bool hasDummy = !dummy.IsNullOrEmpty();
            if (hasDummy)
            {
                Logger.Debug("Adding dummy license: " + dummy);
                lic.Add(new License(dummy, dummy, 1));
            }

            try
            {
                // With license checking off, no provider call is made and Licences keeps its
                // previous value. HasLicense then passes every feature anyway.
                if (UcEnvironment.CheckLicense)
                {
                    var res = await ProviderHub.GetLicensesMerged(Credentials, PartnerId);
                    Logger.Debug($"Have {res.Length} licenses ({PartnerId}): {string.Join(", ", res.Select(s => s.Name))}");
                    // The alternate partner id is tried only when the first id returned no
                    // licenses at all.
                    if (!res.Any() && !Branding.Login.PartnerIdAlternate.Value.IsNullOrEmpty())
                    {
                        Logger.Debug("Trying alt partner id (" + Branding.Login.PartnerIdAlternate.Value + ")");
                        res = await ProviderHub.GetLicensesMerged(Credentials, Branding.Login.PartnerIdAlternate.Value);
                        Logger.Debug($"Have {res.Length} licenses ({Branding.Login.PartnerIdAlternate.Value}): {string.Join(", ", res.Select(s => s.Name))}");
                    }

                    lic.AddRange(res);
                    Licences = lic.ToArray();

                    // A license counts only if its Value is above zero and the Valid list is empty
                    // or holds its key, compared case-insensitively. Example: Valid ["Pro"]
                    // accepts a license with key "pro" and Value 1, but rejects key "Basic". The
                    // dummy license is checked the same way.
                    var valid = Branding.License.Valid.Value;
                    if (!Branding.License.AlwaysAllowLogin.Value &&
                        !Licences.Any(a => a.Value > 0 &&
                                           (valid.Length == 0 || valid.Contains(a.Key, StringComparer.OrdinalIgnoreCase))))
                    {
                        Logger.Debug("Always allow login turned off and there were no licenses in the valid array: " 
                                     + string.Join(", ", valid));
                        // This exact message text is a marker matched in the catch below to build
                        // the purchase URL. Both spellings must stay identical.
                        throw new UserFriendlyException("puchasing_url_exception");
                    }

                    // Takes the positive license with the latest expiry. The trial dialog appears
                    // only when no positive license is free of an expiry date. The day count is
                    // truncated, so 2.7 days left shows as 2. Answering No raises the purchase
                    // marker.
                    var expiring = Licences.Where(a => a.Value > 0 && a.ExpiresAt.HasValue).OrderBy(o => o.ExpiresAt.Value).LastOrDefault();
                    if (expiring != null && !Licences.Any(a => a.Value > 0 && !a.ExpiresAt.HasValue))
                    {
                        Logger.Debug("The license is expiring, the trial dialog will be shown");
                        var mres = await Platform.Current.ShowQuestionDialog(
                            (string)(TranslatedString)"License",
                            (string)new TranslatedString("Your current trial expires in <1> day(s). Continue trial?",
                                new object[] { (int)(expiring.ExpiresAt.Value - DateTime.UtcNow).TotalDays }),
                            DialogStyle.YesNo);
                        if (mres == DialogResult.No)
                        {
                            throw new UserFriendlyException("puchasing_url_exception");
                        }
                    }
                }

                // The cache lifetime comes from the branding LicenseCacheSecondsInteger, with -1
                // as the ToSafe default.
                UcSessionCache.Update("Licences", Licences,
                    Branding.Current.GetString("LicenseCacheSecondsInteger").ToSafe(-1));

                success = true;
            }
            catch (AuthoritiveFailureException)
            {
                // Refused credentials end the login, as in LoadUserProfiles.
                UcSessionCache.Remove("Licences");
                throw;
            }
            catch (Exception e)
            {
                // With a dummy license, every non-authoritative error ends here. That includes the
                // purchase marker and a No in the trial dialog. Licences becomes the list built so
                // far, and the purchase-URL handling is skipped.
                if (hasDummy)
                {
                    Licences = lic.ToArray();
                    success = true;
                    return;
                }

                // Builds the purchase URL from the branding template. FormatWith gets the partner
                // id, the licensing username (or the plain username) and the alternate id. The
                // %partnerId% and %username% placeholders are then replaced. Every "+" and "@" in
                // the whole URL is percent-encoded, template characters included. The URL travels
                // to the caller on the exception's Url property.
                if (e is UserFriendlyException && e.Message == "puchasing_url_exception")
                {
                    UcSessionCache.Remove("Licences");
                    var purchasingUrl = Branding.Current.TryGetStringOrDefault("LicensePurchaseUrlString", string.Empty);
                    purchasingUrl = purchasingUrl.FormatWith(PartnerId,
                        (Credentials.LicensingUsername ?? Credentials.Username),
                        Branding.Login.PartnerIdAlternate.Value);
                    purchasingUrl = purchasingUrl.ReplaceIgnoreCase("%partnerId%", PartnerId)
                        .ReplaceIgnoreCase("%username%", Credentials.LicensingUsername ?? Credentials.Username)
                        .Replace("+", "%2b")
                        .Replace("@", "%40");
                    if (!Branding.Login.PartnerIdAlternate.Value.IsNullOrEmpty())
                        purchasingUrl = purchasingUrl.ReplaceIgnoreCase("%altPartnerId%", Branding.Login.PartnerIdAlternate.Value);

                    // Only the path is tracked, without its leading slash. Example: a path of
                    // "/trial" is sent as "trial".
                    if (Uri.TryCreate(purchasingUrl, UriKind.Absolute, out var uri))
                        Analyst.Current.TrackEvent("Trials.UrlLaunched", DictionaryUtils.CreateStringDictionaryAndAdd("Path", uri.AbsolutePath.Substring(1)));

                    Logger.Debug($"There was an error retreiving licenses: {e.Message}. Purchasing dialog will be shown if the url is provided (url: {purchasingUrl})");
                    
                    throw new UserFriendlyException("Could not retrieve a valid license. Please speak to your administrator for more information.") { Url = purchasingUrl };
                }

                Logger.Exception(e);
                // With no cached licenses, partner mode flushes the log targets before
                // Platform.Current.Abort so the error is written out. Other modes throw the
                // no-response message.
                if (UcSessionCache.TryGetValue("Licences", out object cache, true))
                {
                    Logger.Debug("Using cached licenses");
                    Licences = (License[]) cache;
                    success = true;
                }
                else
                {
                    if (UcEnvironment.IsPartnerMode)
                    {
                        Logger.Error("Couldn't get the cached licenses. The program is terminated because of the partner mode");
                        Logger.FlushAllTargets();
                        Platform.Current.Abort();
                    }
                    else
                    {
                        throw new UserFriendlyException(NoResponseMessage);
                    }
                }
            }
            finally
            {
                // Runs on every path, including failures, so LicenseFeatures, LicenseCrmAddins and
                // MaxCrmAddins always match whatever Licences holds at this point.
                ParseLicensesFeatures();
                
                if (!success)
                    Analyst.Current.TrackEvent("UcSession.LoadLicenses.Failed");
            }
        }

        /// <summary>
        /// Maps each positive license key through the branding JSON LicenseToFeatureMap to a
        /// license pack. Keys without a pack are ignored. The result is the union of the packs'
        /// features and CRM add-ins, and the largest MaxCrmAddins. Example: packs with 2 and 5 give
        /// 5. When no pack sets a value above zero, the branding default is used.
        /// </summary>
        private void ParseLicensesFeatures()
        {
            Logger.Trace();
            var map =
                Branding.Current.GetString("LicenseToFeatureMap").DeserializeFromJson<LicensePacksMapBlob>();
            HashSet<ControlledFeature> lf = new HashSet<ControlledFeature>();
            HashSet<string> crms = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            var maxcrmaddins = Licences.ToEnumerableWithNullCheck()
                .Where(w => w.Value > 0)
                .Select(s => map.LicensePacks.GetValueOrDefault(s.Key))
                .Where(w => w != null);
            int maxCrmValue = 0;
            foreach (var item in maxcrmaddins)
            {
                if (item.MaxCrmAddins.HasValue && item.MaxCrmAddins.Value > maxCrmValue)
                    maxCrmValue = item.MaxCrmAddins.Value;

                // Feature names that do not parse as ControlledFeature are logged and dropped,
                // mapped through ControlledFeature.Missing as a filter value.
                item.Features.ToEnumerableWithNullCheck().Select(z =>
                    {
                        if (z.TryToEnum<ControlledFeature>(out var res))
                            return res;
                        Logger.Error($"Missing controlled feature: {z}");
                        return ControlledFeature.Missing;
                    })
                    .Where(w => w != ControlledFeature.Missing)
                    .ForEach(f => lf.Add(f));
                item.CrmAddins.ToEnumerableWithNullCheck()
                    .ForEach(f => crms.Add(f));
            }

            MaxCrmAddins = maxCrmValue == 0 ? Branding.General.MaxCrmAddins.Value : maxCrmValue;
            LicenseFeatures = lf.ToArray();
            LicenseCrmAddins = crms.ToArray();
        }

        /// <summary>
        /// With policy checking off, an empty array is stored and cached without asking the
        /// providers. On provider failure, the cached policies are used, or the no-response message
        /// is thrown. The finally block raises PoliciesUpdated on every successful path.
        /// </summary>
        private async Task LoadPolicies()
        {
            Logger.Trace();
            
            bool success = false;
            try
            {
                Task<Policy[]> policyTask = Task.FromResult(new Policy[0]);
                if (UcEnvironment.CheckPolicy)
                    policyTask = ProviderHub.GetPoliciesMerged(Credentials, Branding.Login.PartnerId.Value);

                Policies = await policyTask;
                
                UcSessionCache.Update("Policies", Policies);

                success = true;
            }
            catch (Exception e)
            {
                Logger.Exception(e);
                if (UcSessionCache.TryGetValue("Policies", out object cache))
                {
                    Logger.Debug("Using cached policies");
                    Policies = (Policy[]) cache;
                    success = true;
                }
                else
                {
                    throw new UserFriendlyException(NoResponseMessage);
                }
            }
            finally
            {
                if (!success)
                    Analyst.Current.TrackEvent("UcSession.LoadPolicies.Failed");
                else
                    PoliciesUpdated.Raise(this);
            }
        }

        /// <summary>
        /// Skipped entirely when branding has no ProviderOsabString. Errors are logged and
        /// rethrown, which fails the parallel load step of login. There is no cache fallback. The
        /// provider name is tracked whether or not loading succeeded.
        /// </summary>
        private async Task LoadOsabs()
        {
            Logger.Trace();
            
            if (!Branding.Current.Has("ProviderOsabString"))
            {
                return;
            }
            
            bool success = false;
            try
            {
                OsabDefinitions = await this.ProviderHub.GetOsabDefinitions(Credentials, Branding.Login.PartnerId.Value);
                success = true;
            }
            catch (Exception e)
            {
                Logger.Exception(e);
                throw;
            }
            finally
            {
                var osabProvider = Branding.Current.TryGetStringOrDefault("ProviderOsabString");
                if (!osabProvider.IsNullOrEmpty())
                    Analyst.Current.TrackEvent("UcSession.ProviderOsab", DictionaryUtils.CreateStringDictionaryAndAdd("Provider", osabProvider));

                if (!success)
                    Analyst.Current.TrackEvent("UcSession.LoadOsabs.Failed");
            }
        }

        /// <summary>
        /// Has no cache fallback. A provider error is logged and rethrown, which fails login
        /// through the parallel load step.
        /// </summary>
        private async Task LoadNotes()
        {
            Logger.Trace();

            bool success = false;
            try
            {
                NotesProvider = await this.ProviderHub.LoadNotesProvider(Credentials, Branding.Login.PartnerId.Value);
                success = true;
            }
            catch (Exception e)
            {
                Logger.Exception(e);
                throw;
            }
            finally
            {
                if (!success)
                    Analyst.Current.TrackEvent("UcSession.LoadNotes.Failed");
            }
        }

        public INotesProvider NotesProvider { get; private set; }

        /// <summary>
        /// Public and without error handling, so a provider failure propagates to the caller. After
        /// loading, it reports the AppBarMode from the merged configuration, using "None" when the
        /// key is absent.
        /// </summary>
        public async Task LoadConfiguration()
        {
            Logger.Trace();

            ConfigurationProvider = await this.ProviderHub.LoadConfigurationProvider(Credentials, Branding.Login.PartnerId.Value);

            var cfg = GetConfigurationBlob();
            var mode = cfg.Items.GetValueOrDefault("ConfigurationItems.AppBarMode", "None");
            Analyst.Current.TrackEvent("Configuration.AppBar",
                DictionaryUtils.CreateStringDictionary().AddInline("Mode", mode));
        }

        /// <summary>
        /// Uses the Credentials from the latest Initialize, which are set even if that login later
        /// failed.
        /// </summary>
        public Task ChangePassword(string oldPassword, string newPassword)
        {
            Logger.Trace();
            return ProviderHub.ChangePassword(Credentials, oldPassword, newPassword);
        }

        /// <summary>
        /// Credentials is assigned before the username check, so even a rejected attempt replaces
        /// the previous credentials. The peer caches are initialized with true and the session
        /// cache with false, all keyed by the username.
        /// </summary>
        private Task Initialize(LoginCredentials creds)
        {
            Logger.Trace($"{nameof(creds)}: {creds}");

            Credentials = creds;

            var username = creds.Username;
            if (string.IsNullOrEmpty(username))
                throw new UserFriendlyException("Username is empty");

            var allCaches = Task.WhenAll(
                PeerCache.Initialize(username, true),
                PeerProfileCache.Initialize(username, true),
                UcSessionCache.Initialize(username, false));

            return allCaches;
        }

        /// <summary>
        /// Evaluates to "UcSession", the runtime type name.
        /// </summary>
        public string Id => GetType().Name;

        /// <summary>
        /// Returns without saving when there is no configuration provider. The SHA-1 of the stored
        /// "cfg" text is compared before and after the write, so saving and the event happen only
        /// when the serialized text changed.
        /// </summary>
        public async Task UpdateConfiguration(ConfigurationBlob cfg, bool raiseEvent = true)
        {
            var item = ConfigurationProvider?.GetOrAddItem("cfg");
            if (item == null)
                return;

            var oldCfg = item.Value.ToSafeString().Sha1();

            item.Value = cfg.Save();

            var newCfg = item.Value.ToSafeString().Sha1();

            if (oldCfg != newCfg)
            {
                await SaveConfiguration();
            
                if (raiseEvent)
                    OnConfigurationUpdated();
            }
        }

        public event EventHandler ConfigurationUpdated;

        /// <summary>
        /// Starts from the branding InitialConfigString JSON when it parses, otherwise from an
        /// empty blob. Each ConfigurationItems key that branding defines is then written over the
        /// JSON value for that key.
        /// </summary>
        public ConfigurationBlob GetInitialConfigurationBlob()
        {
            string initialConfigString = Branding.Current.TryGetStringOrDefault("InitialConfigString");
            ConfigurationBlob jsonCfg = null;
            if (!initialConfigString.IsNullOrEmpty())
            {
                try
                {
                    jsonCfg = JsonConvert.DeserializeObject<ConfigurationBlob>(initialConfigString);
                }
                catch (Exception e)
                {
                    Logger.Exception(e);
                }
            }

            if (jsonCfg == null)
                jsonCfg = new ConfigurationBlob();

            foreach (var item in GetConfigurationItems())
            {
                jsonCfg.Items[item.Key] = item.Value;
            }

            return jsonCfg;
        }
        
        /// <summary>
        /// Tracks the save event even when there is no notes provider. In that case nothing is
        /// saved.
        /// </summary>
        public async Task SaveNotes()
        {
            Analyst.Current.TrackEvent("UcSession.Notes.Save");
            await (NotesProvider?.SaveNotes() ?? Task.CompletedTask);
        }

        /// <summary>
        /// Reads null and ignores writes while no notes provider is loaded.
        /// </summary>
        public string Notes
        {
            get => NotesProvider?.Notes;
            set
            {
                if (NotesProvider == null)
                    return;

                NotesProvider.Notes = value;
            }
        }

        public OsabDefinition[] OsabDefinitions { get; private set; }

        /// <summary>
        /// The provider's "cfg" JSON is merged into the initial blob with MergeWith. Invalid JSON
        /// is logged and merged as an empty blob, so a bad stored value never stops the call.
        /// </summary>
        public ConfigurationBlob GetConfigurationBlob()
        {
            // Custom config
            var cfg = GetInitialConfigurationBlob();
            // Provider config
            var str = ConfigurationProvider?.GetOrAddItem("cfg").Value;
            ConfigurationBlob providerCfg = null;
            try
            {
                if (!string.IsNullOrEmpty(str))
                    providerCfg = JsonConvert.DeserializeObject<ConfigurationBlob>(str);
            }
            catch (Exception e)
            {
                Logger.Exception(e);
            }
            
            cfg.MergeWith(providerCfg ?? new ConfigurationBlob());

            return cfg;
        }

        /// <summary>
        /// Reads the public static fields of ConfigurationItems and uses each field's value, as
        /// text, as a branding key. Only keys that branding defines are yielded. The sequence is
        /// lazy and re-reads branding on each enumeration.
        /// </summary>
        private IEnumerable<KeyValuePair<string,string>> GetConfigurationItems()
        {
            var flds = typeof(ConfigurationItems).GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static);
            foreach (var fieldInfo in flds)
            {
                var key = fieldInfo.GetValue(null).ToString();
                string res;
                if (Branding.Current.TryGetString(key, out res))
                    yield return new KeyValuePair<string, string>(key, res);
            }
        }

        private void OnConfigurationUpdated()
        {
            ConfigurationUpdated?.Invoke(this, System.EventArgs.Empty);
        }

        /// <summary>
        /// Releases the timer and the three caches. It does not log out or unload devices.
        /// </summary>
        public void Dispose()
        {
            _analyticsTimer?.Dispose();
            UcSessionCache?.Dispose();
            PeerCache?.Dispose();
            PeerProfileCache?.Dispose();
        }

        /// <summary>
        /// Call-center features require UcEnvironment.IsCallCenterEnabled, and GroupPickup requires
        /// branding PickupEnabled. Every other feature passes this stage.
        /// </summary>
        private bool CheckFeatureInGeneral(ControlledFeature f)
        {
            switch (f)
            {
                    case ControlledFeature.OutboundCallCenter:
                    case ControlledFeature.InboundCallCenter:
                    case ControlledFeature.MultipleOutbound:
                    case ControlledFeature.InboundToHoldCC:
                        return UcEnvironment.IsCallCenterEnabled;
                    case ControlledFeature.GroupPickup:
                        return Branding.General.PickupEnabled.Value;
            }
            return true;
        }

        /// <summary>
        /// The general, policy and license checks must all pass and are evaluated in that order,
        /// stopping at the first false. Example: CallConference with an active policy, but missing
        /// from LicenseFeatures while license checking is on, gives false.
        /// </summary>
        public bool CheckFeature(ControlledFeature feature)
        {
            return CheckFeatureInGeneral(feature) && HasPolicy(feature) && HasLicense(feature);
        }

        /// <summary>
        /// Called by ProviderHub. Policies are reloaded in the background only while logged in. The
        /// task is not awaited, so its errors stay inside it. A successful reload is announced
        /// through PoliciesUpdated.
        /// </summary>
        private void OnPolicyChanged()
        {
            Logger.Trace();
            if (IsLoggedIn)
            {
                Task.Run(LoadPolicies);
            }
        }

        /// <summary>
        /// Called by ProviderHub. It writes a trace entry and takes no further action.
        /// </summary>
        private void OnConfigurationChanged()
        {
            Logger.Trace();
            if (IsLoggedIn)
            {
            }
        }
    }
}
