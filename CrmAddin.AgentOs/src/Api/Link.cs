/*
 * Plain data holder for one link: relationship, href and HTTP method.
 */
namespace CrmAddin.AgentOs.Api
{
    public class Link
    {
        public string Relationship { get; set; }
        public string Href { get; set; }
        public string Method { get; set; }
    }
}
