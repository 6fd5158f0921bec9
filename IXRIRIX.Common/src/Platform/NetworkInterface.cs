namespace IXRIRIX.Common.Platform
{
    public class NetworkInterface
    {
        public string Id { get; set; }

        public string Description { get; set; }

        public string IpAddress { get; set; }
    }
}
