/*
 * Holds optional Socket.IO connection settings; value types are nullable so null marks a setting
 * left unset rather than zero or false.
 */
using System;
using Newtonsoft.Json.Linq;

namespace IXRIRIX.Common.Networking
{
    public class SocketIoParams
    {
        public int? EIO { get; set; }
        public bool? IsWebsocketTransport { get; set; }
        public TimeSpan? Timeout { get; set; }
        public bool? IgnoreInvalidCertificates { get; set; }
        public string Path { get; set; }
        public System.Collections.Specialized.NameValueCollection Query { get; set; }
    }
}
