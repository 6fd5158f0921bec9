namespace Device.CalneTo.Client.SocketDTO
{
    public enum State
    {
        Starting,
        Ringing,
        Active,
        Ended
    }
}
