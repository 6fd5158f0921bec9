/*
 * Data holder for a Capsule site's URL, subdomain and name.
 */
namespace CrmAddin.CapsuleCrm.Api
{
    public class Site
    {
        public string Url { get; set; }
        public string Subdomain { get; set; }
        public string Name { get; set; }
    }
}
