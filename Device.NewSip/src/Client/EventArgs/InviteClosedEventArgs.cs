namespace Device.NewSip.Client.EventArgs
{
    public class InviteClosedEventArgs : SessionEventArgs
    {
    }
}
