/*
 * Entry point to the local service. It posts registration info to the connect endpoint and wraps
 * the returned session id in a UcOneChannel. All endpoints are fixed to localhost port 5505. The
 * injected HttpClient is shared with every channel created here for its API calls.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using IXRIRIX.Common.Extensions;

namespace Device.UcOne.Client
{
    public class UcOneClient : IDisposable
    {
        public const string DefaultUuid = "0e2d4055-1254-47e4-be1d-1e5f1f197d01";
        public const string BaseUrl = "http://localhost:5505";
        public const string ConnectUri = BaseUrl + "/connect";
        public const string ApiUrl = BaseUrl + "/api";
        public const string WsUrlFmt = "ws://localhost:5505/channel?session_id={0}";

        /// <summary>
        /// Default registration with the fixed UUID, version "4" and English display strings keyed
        /// by the language code "en".
        /// </summary>
        public static readonly ConnectInfo DefaultConnectInfo = new ConnectInfo
        {
            Uuid = DefaultUuid,
            Version = "4",
            LocalizedStrings = new Dictionary<string, Dictionary<string, string>>
            {
                {
                    "en", new Dictionary<string, string>
                    {
                        {"name", "CTI Client"},
                        {"description", "CRM Integration"},
                        {"vendor", "Galnotec"}
                    }
                }
            }
        };

        /// <summary>
        /// Takes ownership of the HttpClient: Dispose disposes it, and after that, channels created
        /// here can no longer send commands.
        /// </summary>
        public UcOneClient(HttpClient client)
        {
            HttpClient = client;
        }
        internal HttpClient HttpClient { get; }
        public Task<UcOneChannel> ConnectDefault() => Connect(DefaultConnectInfo);

        /// <summary>
        /// The returned channel is not connected yet; call its Connect to open the WebSocket for
        /// that session.
        /// </summary>
        public async Task<UcOneChannel> Connect(ConnectInfo info)
        {
            var cr = await HttpClient.PostJsonForResultAs<ConnectionResult>(ConnectUri, info);
            return new UcOneChannel(this, cr.SessionId);
        }

        public void Dispose()
        {
            HttpClient?.Dispose();
        }
    }
}
