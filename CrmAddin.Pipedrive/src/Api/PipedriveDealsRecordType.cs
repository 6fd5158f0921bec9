using Newtonsoft.Json.Linq;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.Pipedrive.Api
{
    internal class PipedriveDealsRecordType : PipedriveRelatedRecordType
    {
        public PipedriveDealsRecordType(PipedriveAddin addin) : base(addin, "deals", "Deal", RelatedDataKind.Child)
        {
        }

        protected override string Title(JObject json) => (string)json["title"];

        protected override string Description(JObject json) => $"{json["value"]} {json["currency"]} ({json["status"]})";
    }
}
