/*
 * An email address together with its type.
 */
namespace CrmAddin.Teamleader.Api
{
    public class EmailAddress
    {
        public string Type { get; set; }

        public string Email { get; set; }
    }
}
