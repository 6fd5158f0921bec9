using IXRIRIX.Common.Device;

namespace Device.Xsi
{
    // The XSI-HTTP device's connection settings: the actions server (Host), its path and the token provider.
    public class HttpXsiStartupInfo : XsiStartupInfo
    {
        public HttpXsiStartupInfo(DeviceLoadInfo info) : base(info)
        {
            Server = info.Host;
            Path = info.Path;
            AccessTokenProviderId = info.AccessTokenProviderId;
        }

        public string Server { get; }
        public string Path { get; }
        public string AccessTokenProviderId { get; }
    }
}
