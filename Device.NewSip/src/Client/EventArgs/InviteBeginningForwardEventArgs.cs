namespace Device.NewSip.Client.EventArgs
{
    public class InviteBeginningForwardEventArgs : System.EventArgs
    {
        public string ForwardTo { get; set; }
    }
}
