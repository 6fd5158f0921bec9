using ValteRel;

namespace Device.NewSip.Client
{
    // The account, server and media settings that SipClient.Load hands to the engine.
    public class SipClientLoadInfo
    {
        public TRANSPORT_TYPE TransportType { get; set; }
        public string SourceIp { get; set; }
        public string AgentString { get; set; }
        public string Ext { get; set; }
        public string DisplayName { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public string Domain { get; set; }
        public string Proxy { get; set; }
        public int ProxyPort { get; set; }
        public string StunServer { get; set; }
        public int StunServerPort { get; set; }
        public int RtpPortStart { get; set; }
        public int RtpPortEnd { get; set; }
        public bool RtpSecure { get; set; }
        public bool EnablePrack { get; set; }
        public bool EnableRport { get; set; }
        public bool EnableEarlyMedia { get; set; }
        public bool Enable3GppTags { get; set; }
        public int RegisterTimer { get; set; } = 3600; // seconds, the REGISTER default of RFC 3261
        public string BlfUser { get; set; }
    }
}
