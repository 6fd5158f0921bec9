/*
 * Note record fields Body, ParentId and Title, added to the shared Id and entityApiName.
 */
using System;
using Newtonsoft.Json;

namespace CrmAddin.Salesforce.OpenCti.Dtos
{
    [JsonObject]
    public class SforceNoteRecord : SforceObjectRecord
    {
        public String? Body { get; set; }

        public String? ParentId { get; set; }

        public String? Title { get; set; }
    }
}
