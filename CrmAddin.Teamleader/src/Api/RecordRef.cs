/*
 * Refers to a record by its type and id.
 */
namespace CrmAddin.Teamleader.Api
{
    public class RecordRef
    {
        public string Type { get; set; }

        public string Id { get; set; }
    }
}
