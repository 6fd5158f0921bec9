/*
 * Lettings applicant record type: it inherits the applicant field mapping, lists from the
 * lettings-applicants endpoint and allows phone activities to be created.
 */
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.Street.Api
{
    internal class LettingsApplicantRecordType : ApplicantRecordType
    {
        public override bool SupportsCreatePhoneActivity => true;
        internal static string SingularName => "Lettings Applicant";
        internal static string PluralName => SingularName + "s";

        public override string EntityApiEndPoint => "lettings-applicants";

        public LettingsApplicantRecordType(ICrmAddin addin) : base(addin, "LettingsApplicant", SingularName)
        {
        }
    }
}
