namespace CrmAddin.Bigin.Api
{
    public class UsersResponse
    {
        public User[] Users { get; set; } = new User[0];
    }
}
