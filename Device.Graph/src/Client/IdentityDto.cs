namespace Device.Graph.Client
{
    // A Graph identity set: a phone or a user.
    public class IdentityDto
    {
        public PhoneDto Phone { get; set; }
        public UserDto User { get; set; }
    }
}
