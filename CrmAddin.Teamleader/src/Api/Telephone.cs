/*
 * A telephone number together with its type.
 */
namespace CrmAddin.Teamleader.Api
{
    public class Telephone
    {
        public string Type { get; set; }

        public string Number { get; set; }
    }
}
