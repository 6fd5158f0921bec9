/*
 * Pairs an id with its display name.
 */
namespace CrmAddin.Teamleader.Api
{
    public class NamedId
    {
        public string Id { get; set; }

        public string Name { get; set; }
    }
}
