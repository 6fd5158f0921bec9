namespace CrmAddin.CloudContacts.DTO
{
    public class LoginResponseDto
    {
        public string AccessToken { get; set; }
    }
}
