/*
 * Contact detail holding a data value and its description.
 */
namespace CrmAddin.Belnono.Api
{
    public class ContactInformation
    {
        public string Data { get; set; }
        public string Description { get; set; }
    }
}
