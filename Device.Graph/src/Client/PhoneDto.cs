namespace Device.Graph.Client
{
    public class PhoneDto
    {
        public string Id { get; set; }
        public string DisplayName { get; set; }
    }
}
