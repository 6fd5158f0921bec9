namespace Device.NewSip.Client.EventArgs
{
    public class InviteConnectedEventArgs : SessionEventArgs
    {
    }
}
