namespace Device.NewSip.Client.EventArgs
{
    public class InviteRingingEventArgs : SessionEventArgs
    {
        public string StatusText { get; set; }
        public int StatusCode { get; set; }
        public SipMessage SipMessage { get; set; }
    }
}
