/*
 * Holds a settable Layout string; no other members.
 */
namespace CrmAddin.Salesforce
{
    public class Urls
    {
        public string Layout { get; set; }
    }
}
