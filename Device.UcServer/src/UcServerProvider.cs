/*
 * Exposes one UC server account to the host application as device profiles, a user profile, a
 * license and feature policies. Every data-returning method first awaits FetchData. Under an async
 * lock, FetchData logs in once and reads the user record, its policy and the first license tier
 * with a positive count. Where needed it also derives an external number, then caches everything
 * in fields. Later calls reuse those fields without contacting the server, whatever credentials
 * they pass. Configuration members only hold key/value items in memory.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using IXRIRIX.Common;
using IXRIRIX.Common.Misc;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Exceptions;
using Device.UcServer.Client;
using Nito.AsyncEx;

namespace Device.UcServer
{
    public class UcServerProvider : IProfileProvider, IProvider, ILicenseProvider, IConfigurationProvider, IPolicyProvider
    {
        public const string ProviderId = "UcServerProvider";
        public const string PrimaryId = "primary";
        public const string SecondId = "second";
        public const string MobileId = "mobile";

        /// <summary>
        /// Filled by FetchData; once _user is non-null, FetchData skips the server entirely, so
        /// these values persist for the provider's lifetime.
        /// </summary>
        private IXRIRIX.Common.Misc.DbPacket _user;
        private IXRIRIX.Common.Misc.DbPacket _policy;
        /// <summary>
        /// Remains null when no tier reported a positive count; GetLicences then returns an empty
        /// array and the primary profile carries a null license value.
        /// </summary>
        private string _license;

        public string Id => ProviderId;

        public async Task<License[]> GetLicences(LoginCredentials credentials, string providerId)
        {
            await FetchData(credentials);
            
            if (_license.IsNullOrEmpty())
                return new License[0];

            // The tier name is translated through the branding map. When the map yields null the
            // raw tier name is used, so an unmapped "Team" becomes a license whose id and name are
            // both "Team".
            var map = Branding.License.LicensesMap.Value;
            var realLic = map[_license] ?? _license;
            
            // At most one license is ever returned, with a count of 1.
            return new License[] { new License(realLic, realLic, 1) };
        }

        private async Task FetchData(LoginCredentials creds)
        {
            // Concurrent callers queue on the shared lock, so only the first performs the fetch
            // and the rest find _user already set.
            using (await _lock.LockAsync())
            {
                if (_user == null)
                {
                    string host;
                    int port;
                    // When the server string yields a negative port, the default port 21050 is
                    // used instead.
                    creds.Server.ExtractHostPort(out host, out port);
                    if (port < 0)
                        port = 21050;

                    // The client lives only for this fetch: it is disconnected in the finally
                    // block and disposed by the using, whether or not the calls succeed.
                    using (var client = new UcClient())
                    {
                        try
                        {
                            try
                            {
                                client.Host = host;
                                client.Port = port;
                                await client.Connect();
                                // Login must precede every other request on this connection.
                                await client.Login("Integrator Client", creds.Username, creds.Password);

                                _user = await client.GetMyUser();
                                // The policy is looked up by the PolicyId field of the user record
                                // just fetched.
                                _policy = await client.GetPolicy(_user["PolicyId"]);

                                // Tiers are tried in this fixed order, and the first with a
                                // positive Count wins. A request that throws, or a Count that
                                // fails to parse, is swallowed so the next tier is still tried.
                                foreach (var lic in new[] { "Unite", "Team", "Solo" })
                                {
                                    try
                                    {
                                        var resource = await client.RequestResource(lic);
                                        if (int.Parse(resource["Count"]) > 0)
                                        {
                                            _license = lic;
                                            break;
                                        }
                                    }
                                    catch
                                    {
                                    }
                                }

                                // An external number is synthesized only for users without a Ddi
                                // who do have a desk device.
                                if (_user != null && _user["Ddi"].IsNullOrEmpty() && !_user["DeskDevice"].IsNullOrEmpty())
                                {
                                    var device = await client.GetDevice(_user["DeskDevice"]);
                                    var equipment = await client.GetEquipment(device["EquipmentId"]);
                                    var area = equipment[@"LocationArea\LocalArea"];
                                    if (area.IsNullOrEmpty())
                                        area = equipment["LocationCountry"];
                                    // The local area is preferred and the country is the fallback.
                                    // For example, an empty local area with LocationCountry "44"
                                    // stores "+44" as the Ddi.
                                    _user["Ddi"] = "+" + area;
                                }
                            }
                            catch (Exception ex)
                            {
                                Logger.Exception(ex);
                                // Inner exceptions are searched for the message "invaliduser",
                                // ignoring case; a match is reported as an Unauthorized
                                // authentication failure wrapping that inner exception.
                                var invalidUser = ex.EnumerateInnerExceptions().FirstOrDefault(inner => inner.Message.Equals("invaliduser", StringComparison.OrdinalIgnoreCase));
                                if (invalidUser != null)
                                {
                                    throw new AuthoritiveFailureException(AuthoritiveFailureException.FailureType.Unauthorized, invalidUser);
                                }

                                // Any other failure is rethrown with its original stack, after
                                // being logged above.
                                throw;
                            }
                        }
                        finally
                        {
                            await client.Disconnect();
                        }
                    }
                }
            }
        }

        public async Task<DeviceProfile[]> GetDeviceProfiles(IXRIRIX.Common.Core.LoginCredentials credentials)
        {
            await FetchData(credentials);
            var profiles = new List<DeviceProfile>();
            // Each of the three device fields yields a profile only when non-empty, so zero to
            // three profiles come back, in primary, second, mobile order.
            var primary = _user["DeskDevice"];
            var second = _user["SecondDevice"];
            var mobile = _user["MobileDevice"];

            if (!primary.IsNullOrEmpty())
            {
                // Only the primary profile carries the license tier, stored in CustomData under
                // UcServerLicense.
                profiles.Add(new DeviceProfile(PrimaryId)
                {
                    DeviceClass = DeviceClass.PhoneNative,
                    DeviceType = DeviceType.UcServer,
                    Extension = primary,
                    Server = credentials.Server,
                    Username = credentials.Username,
                    Password = credentials.Password,
                    DeviceName = primary,
                    CustomData = new Dictionary<string, string>() { { UcServerLicense, _license } }
                });
            }
            if (!second.IsNullOrEmpty())
            {
                profiles.Add(new DeviceProfile(SecondId)
                {
                    DeviceClass = DeviceClass.PhoneNative,
                    DeviceType = DeviceType.UcServer,
                    Extension = second,
                    Server = credentials.Server,
                    Username = credentials.Username,
                    Password = credentials.Password,
                    DeviceName = second
                });
            }
            if (!mobile.IsNullOrEmpty())
            {
                // The mobile device is classed as Mobile; the other two are PhoneNative.
                profiles.Add(new DeviceProfile(MobileId)
                {
                    DeviceClass = DeviceClass.Mobile,
                    DeviceType = DeviceType.UcServer,
                    Extension = mobile,
                    Server = credentials.Server,
                    Username = credentials.Username,
                    Password = credentials.Password,
                    DeviceName = mobile
                });
            }

            return profiles.ToArray();
        }

        public Task ChangePassword(IXRIRIX.Common.Core.LoginCredentials creds, string oldPassword, string newPassword)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        ///     Gets a profile for an authenticated user.
        /// </summary>
        public async Task<UserProfile> GetUserProfile(IXRIRIX.Common.Core.LoginCredentials credentials)
        {
            await FetchData(credentials);
            // InternalTel is the desk device, and ExternalTel is the Ddi, which FetchData may have
            // synthesized from the equipment location.
            return new UserProfile
            {
                Department = _user["Department"],
                Email = _user["Email"],
                ExternalTel = _user["Ddi"],
                InternalTel = _user["DeskDevice"],
                Name = _user["Name"],
                UserId = _user["Id"],
            };
        }

        /// <summary>
        /// Items exist only in this dictionary; nothing here loads or persists them.
        /// </summary>
        private readonly KeyValueItemDictionary _items = new KeyValueItemDictionary();

        public KeyValueItem GetOrAddItem(string key, string defaultValue = null)
        {
            return _items.GetOrAddItem(key, defaultValue);
        }

        /// <summary>
        /// Nothing is loaded, so this, SaveConfig and DiscardChanges complete immediately.
        /// </summary>
        public Task InitializeConfig(IXRIRIX.Common.Core.LoginCredentials creds, string providerId)
        {
            return Task.CompletedTask;
        }

        public IEnumerable<KeyValueItem> Items => _items.Values;

        public Task SaveConfig()
        {
            return Task.CompletedTask;
        }

        public Task DiscardChanges()
        {
            return Task.CompletedTask;
        }

        public event EventHandler ConfigurationChanged;
        public event EventHandler PoliciesChanged;
        /// <summary>
        /// The single lock shared by all FetchData callers.
        /// </summary>
        private readonly AsyncLock _lock = new AsyncLock();
        /// <summary>
        /// Key under which the license tier is placed in the primary profile's CustomData.
        /// </summary>
        internal const string UcServerLicense = "UcServerLicense";

        public async Task<Policy[]> GetPolicies(IXRIRIX.Common.Core.LoginCredentials credentials, string partnerId)
        {
            await FetchData(credentials);

            var policies = new List<Policy>();
            // Each policy maps one policy field to a controlled feature; the list is fixed at
            // twelve entries.
            policies.Add(new Policy {Id="Agent", PolicyFeature = ControlledFeature.ActiveLogin, IsActive = IsPolicyTrue(_policy["Agent"])});
            policies.Add(new Policy {Id="ViewAb", PolicyFeature = ControlledFeature.ContactProvider, IsActive = IsPolicyTrue(_policy["ViewAb"])});
            policies.Add(new Policy {Id="History", PolicyFeature = ControlledFeature.Reporting, IsActive = IsPolicyTrue(_policy["History"])});
            // The single Forward field drives all three forwarding features, so they are always
            // active or inactive together.
            policies.Add(new Policy {Id="Forward1", PolicyFeature = ControlledFeature.ForwardAll, IsActive = IsPolicyTrue(_policy["Forward"])});
            policies.Add(new Policy {Id="Forward2", PolicyFeature = ControlledFeature.ForwardBusy, IsActive = IsPolicyTrue(_policy["Forward"])});
            policies.Add(new Policy {Id="Forward3", PolicyFeature = ControlledFeature.ForwardUnanswered, IsActive = IsPolicyTrue(_policy["Forward"])});
            policies.Add(new Policy {Id="Control", PolicyFeature = ControlledFeature.AgentCall, IsActive = IsPolicyTrue(_policy["Control"])});
            policies.Add(new Policy {Id="OtherHistory", PolicyFeature = ControlledFeature.ReportingOthers, IsActive = IsPolicyTrue(_policy["OtherHistory"])});
            // EditOwn likewise controls both the own address book and the peers' address book.
            policies.Add(new Policy {Id="EditOwn1", PolicyFeature = ControlledFeature.AddressBook, IsActive = IsPolicyTrue(_policy["EditOwn"])});
            policies.Add(new Policy {Id="EditOwn2", PolicyFeature = ControlledFeature.AddressBookPeers, IsActive = IsPolicyTrue(_policy["EditOwn"])});
            policies.Add(new Policy {Id="Pickup", PolicyFeature = ControlledFeature.AddressBookPeersCallGroup, IsActive = IsPolicyTrue(_policy["Pickup"])});
            policies.Add(new Policy {Id="Presence", PolicyFeature = ControlledFeature.Presence, IsActive = IsPolicyTrue(_policy["Presence"])});

            return policies.ToArray();
        }

        private bool IsPolicyTrue(string v)
        {
            // A missing or empty policy value counts as allowed; only a present value is passed to
            // UcServerDevice.IsTrue.
            if (v.IsNullOrEmpty())
                return true;

            return UcServerDevice.IsTrue(v);
        }
    }
}
