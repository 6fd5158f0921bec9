/*
 * Holds login settings for an XSI device, and in the CTI subclass, the list of server hosts to
 * connect to. Create resolves hosts by DNS when branding gives a server lookup name. The
 * constructor falls back to the host parsed from the load info's URL, and GetNextHost then cycles
 * through the hosts.
 */
using System;
using System.Threading.Tasks;
using Device.Xsi.Client.Cti;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Extensions;

namespace Device.Xsi
{
        internal class СtiXsiStartupInfo : XsiStartupInfo
        {
            public string[] Hosts { get; }

            public int Port { get; }

            public bool Secure { get; }

            public string Actions { get; }

            public string Events { get; }

            /// <summary>
            /// DNS is awaited here before construction, because a constructor cannot be async.
            /// Without a lookup name, no resolution happens.
            /// </summary>
            public static async Task<СtiXsiStartupInfo> Create(DeviceLoadInfo info)
            {
                if (!Branding.Xsi.ServerLookup.Value.IsNullOrEmpty())
                {
                    string[] dns = await XsiCtiClient.ResolveDns(Branding.Xsi.ServerLookup.Value, false);
                    return new СtiXsiStartupInfo(info, dns);
                }
                return new СtiXsiStartupInfo(info);
            }

            /// <summary>
            /// Index of the next host to return. It persists across calls, so successive calls
            /// rotate: hosts A and B give A, B, A.
            /// </summary>
            private int _hostIndex = 0;

            private СtiXsiStartupInfo(DeviceLoadInfo info, string[] dns = null) : base(info)
            {
                string hos;
                XsiCtiClient.ParseUrl(info.Host, out hos, out int pos, out bool sec, out string acts, out string evs);

                Actions = acts;
                Events = evs;
                Secure = sec;
                // A null or empty DNS answer keeps the single host parsed from the URL, so Hosts
                // is never empty.
                Hosts = dns != null && dns.Length > 0 ? dns : new[] { hos };
                Port = pos;
            }

            public string GetNextHost()
            {
                // Wraps back to the first host once all have been tried; with one host it always
                // returns that host. An empty DNS result leaves the parsed host as the only entry.
                if (_hostIndex >= Hosts.Length) _hostIndex = 0;
                var host = Hosts[_hostIndex];
                _hostIndex++;
                return host;
            }
        }
        public class XsiStartupInfo
        {
            public string Username { get; set; }

            public string Password { get; set; }

            public string Domain { get; set; }

            public string InternalTel { get; set; }

            public string ExternalTel { get; set; }

            public string OwnerName { get; set; }

            protected XsiStartupInfo(DeviceLoadInfo info)
            {
                Info = info;
                Username = info.Username;
                Password = info.Password;
                AccessToken = info.AccessToken;
                Domain = info.Domain;
                // info.Host must be a valid absolute URI, or the Uri constructor throws and
                // construction fails.
                var uri = new Uri(info.Host);
                OwnerName = info.OwnerName;
                InternalTel = info.InternalTel;
                ExternalTel = info.ExternalTel;
            }

            public AccessToken AccessToken { get; set; }

            public DeviceLoadInfo Info { get; }

            /// <summary>
            /// Qualifies a bare user id with a domain, taken from the domain part of Username when
            /// it is in email form, otherwise from Domain. Empty ids and ids already in email form
            /// come back unchanged. Any id also comes back unchanged when neither source gives a
            /// domain.
            /// </summary>
            public string FixUserId(string userId)
            {
                if (String.IsNullOrEmpty(userId) || userId.IsEmailString()) return userId;

                string domain;
                if (!Username.SplitEmailString(out _, out domain))
                {
                    domain = Domain;
                }
                return String.IsNullOrEmpty(domain) ? userId : userId.ToEmailString(domain);
            }
        }
}
