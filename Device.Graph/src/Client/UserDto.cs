namespace Device.Graph.Client
{
    public class UserDto
    {
        public string Id { get; set; }
        public string DisplayName { get; set; }
        public string TenantId { get; set; }
        public string ParticipationMethod { get; set; }
    }
}
