/*
 * Creatable company record type whose id and display name are both "LLP".
 */
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.QuabeRex.Api
{
    internal class LLPRecordType : CompanyRecordType
    {
        internal static string SingularName => "LLP";
        /// <summary>
        /// Appending "s" gives "LLPs".
        /// </summary>
        internal static string PluralName => SingularName + "s";

        public LLPRecordType(QuabeRexAddin addin)
            : base(addin,
                "LLP",
                SingularName,
                canCreate: true,
                relatedDataRecordTypes: null)
        {
        }
    }
}
