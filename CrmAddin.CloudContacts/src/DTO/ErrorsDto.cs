using System.Collections.Generic;

namespace CrmAddin.CloudContacts.DTO
{
    // The field-by-field messages of a refused save.
    public class ErrorsDto
    {
        public Dictionary<string, string[]> Errors { get; set; }
    }
}
