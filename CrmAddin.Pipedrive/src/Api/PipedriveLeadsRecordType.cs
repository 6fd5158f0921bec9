using Newtonsoft.Json.Linq;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.Pipedrive.Api
{
    internal class PipedriveLeadsRecordType : PipedriveRelatedRecordType
    {
        public PipedriveLeadsRecordType(PipedriveAddin addin) : base(addin, "leads", "Lead", RelatedDataKind.Child)
        {
        }

        protected override string Resource(string personId) => $"leads?person_id={personId}";

        protected override string Title(JObject json) => (string)json["title"];

        protected override string Description(JObject json) => null;
    }
}
