namespace Device.NewSip.Client.EventArgs
{
    public class ReferRejectedEventArgs : SessionEventArgs
    {
        public string Reason { get; set; }
        public int Code { get; set; }
    }
}
