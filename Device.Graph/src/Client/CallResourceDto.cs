namespace Device.Graph.Client
{
    public class CallResourceDto
    {
        public string State { get; set; }
        public SourceDto Source { get; set; }
        public CallRouteDto[] CallRoutes { get; set; }
        public ChatInfoDto ChatInfo { get; set; }
    }
}
