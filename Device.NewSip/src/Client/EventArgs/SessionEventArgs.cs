namespace Device.NewSip.Client.EventArgs
{
    public class SessionEventArgs : System.EventArgs
    {
        public long SessionId { get; set; }
    }
}
