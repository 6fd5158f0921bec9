namespace Device.NewSip.Client.EventArgs
{
    public class InviteFailureEventArgs : SessionEventArgs
    {
        public string Reason { get; set; }
        public int StatusCode { get; set; }
        public SipMessage SipMessage { get; set; }
    }
}
