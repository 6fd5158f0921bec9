using Newtonsoft.Json.Linq;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.Pipedrive.Api
{
    internal class PipedriveNotesRecordType : PipedriveRelatedRecordType
    {
        public PipedriveNotesRecordType(PipedriveAddin addin) : base(addin, "notes", "Note", RelatedDataKind.Activity)
        {
        }

        internal override bool SupportsShow => false;

        protected override string Resource(string personId) => $"notes?person_id={personId}";

        protected override string Title(JObject json) => "Note";

        protected override string Description(JObject json) => (string)json["content"];
    }
}
