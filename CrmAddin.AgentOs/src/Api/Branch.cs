/*
 * Plain data holder for a branch: its OID and its Name.
 */
namespace CrmAddin.AgentOs.Api
{
    public class Branch
    {
        public string OID { get; set; }
        public string Name { get; set; }
    }
}
