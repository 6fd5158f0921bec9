using Newtonsoft.Json.Linq;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.Pipedrive.Api
{
    internal class PipedriveActivitiesRecordType : PipedriveRelatedRecordType
    {
        public PipedriveActivitiesRecordType(PipedriveAddin addin) : base(addin, "activities", "Activity", RelatedDataKind.Activity)
        {
        }

        protected override string Date(JObject json) => $"{json["due_date"]} {json["due_time"]}";

        protected override string Title(JObject json) => (string)json["subject"];

        protected override string Description(JObject json) => (string)json["note"];
    }
}
