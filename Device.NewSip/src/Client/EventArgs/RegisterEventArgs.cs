namespace Device.NewSip.Client.EventArgs
{
    public class RegisterEventArgs : System.EventArgs
    {
        public RegisterEventArgs(string statusText, int statusCode, string sipMessage)
        {
            StatusText = statusText;
            StatusCode = statusCode;
            SipMessage = sipMessage;
        }

        public string StatusText { get; }
        public int StatusCode { get; }
        public SipMessage SipMessage { get; }
    }
}
