namespace IXRIRIX.Common.Networking
{
    public static class TcpClientFactory
    {
        public static ITcpClientFactory Default { get; set; } = new DefaultTcpClientFactory();
    }
}
