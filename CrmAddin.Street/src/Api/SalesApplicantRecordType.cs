/*
 * Sales applicant record type: it inherits the applicant field mapping, lists from the
 * sales-applicants endpoint and allows phone activities to be created.
 */
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.Street.Api
{
    internal class SalesApplicantRecordType : ApplicantRecordType
    {
        public override bool SupportsCreatePhoneActivity => true;
        internal static string SingularName => "Sales Applicant";
        internal static string PluralName => SingularName + "s";

        public override string EntityApiEndPoint => "sales-applicants";

        public SalesApplicantRecordType(ICrmAddin addin) : base(addin, "SalesApplicant", SingularName)
        {
        }
    }
}
