namespace Device.Graph.Client
{
    public class SourceDto
    {
        public string EndpointType { get; set; }
    }
}
