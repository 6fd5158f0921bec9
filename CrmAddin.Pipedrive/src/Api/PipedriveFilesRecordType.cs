using Newtonsoft.Json.Linq;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.Pipedrive.Api
{
    internal class PipedriveFilesRecordType : PipedriveRelatedRecordType
    {
        public PipedriveFilesRecordType(PipedriveAddin addin) : base(addin, "files", "File", RelatedDataKind.Child)
        {
        }

        internal override bool SupportsShow => false;

        protected override string Title(JObject json) => (string)json["name"] ?? (string)json["file_name"];

        protected override string Description(JObject json) => (string)json["description"];
    }
}
