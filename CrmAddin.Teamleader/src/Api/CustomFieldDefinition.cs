/*
 * Describes a custom field: its id, context, type, label, group and whether it is required.
 */
namespace CrmAddin.Teamleader.Api
{
    public class CustomFieldDefinition
    {
        public string Id { get; set; }

        public string Context { get; set; }

        public string Type { get; set; }

        public string Label { get; set; }

        public string Group { get; set; }

        public bool Required { get; set; }
    }
}
