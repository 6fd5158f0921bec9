namespace Device.Graph.Client
{
    public class CallRouteDto
    {
        public IdentityDto Original { get; set; }
    }
}
