namespace CrmAddin.CloudContacts.DTO
{
    public class LoginRequestDto
    {
        public string Username { get; set; }
        public string Password { get; set; }
        public string Partner { get; set; }
        public string Token { get; set; }
    }
}
