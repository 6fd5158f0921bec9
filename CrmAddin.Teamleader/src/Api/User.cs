/*
 * A user with first and last name, email, function and typed telephone numbers.
 */
namespace CrmAddin.Teamleader.Api
{
    public class User
    {
        public string Id { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string Email { get; set; }

        public Telephone[] Telephones { get; set; }

        public string Function { get; set; }
    }
}
