/*
 * Creatable company record type with the id and display name "Limited Company".
 */
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.QuabeRex.Api
{
    internal class LimitedCompanyRecordType : CompanyRecordType
    {
        internal static string SingularName => "Limited Company";
        /// <summary>
        /// Spelt out, because appending "s" would give a wrong plural.
        /// </summary>
        internal static string PluralName => "Limited Companies";

        public LimitedCompanyRecordType(QuabeRexAddin addin)
            : base(addin,
                "Limited Company",
                SingularName,
                canCreate: true,
                relatedDataRecordTypes: null)
        {
        }
    }
}
