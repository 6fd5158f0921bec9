namespace Device.NewSip.Client.EventArgs
{
    public class ReferReceivedEventArgs : SessionEventArgs
    {
        public long ReferId { get; set; }
        public string To { get; set; }
        public string From { get; set; }
        public SipMessage SipMessage { get; set; }
    }
}
