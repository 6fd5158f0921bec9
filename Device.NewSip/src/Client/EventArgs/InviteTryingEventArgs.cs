namespace Device.NewSip.Client.EventArgs
{
    public class InviteTryingEventArgs : SessionEventArgs
    {
    }
}
