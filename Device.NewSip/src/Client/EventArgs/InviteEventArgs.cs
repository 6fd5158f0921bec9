namespace Device.NewSip.Client.EventArgs
{
    public class InviteEventArgs : SessionEventArgs
    {
        public string CallerDisplayName { get; set; }
        public string Caller { get; set; }
        public string CalleeDisplayName { get; set; }
        public string Callee { get; set; }
        public string AudioCodecNames { get; set; }
        public string VideoCodecNames { get; set; }
        public bool ExistsEarlyMedia { get; set; }
        public bool ExistsAudio { get; set; }
        public bool ExistsVideo { get; set; }
        public SipMessage SipMessage { get; set; }
    }
}
