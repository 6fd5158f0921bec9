/*
 * Creatable individual record type with the id and display name "Private Individual".
 */
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.QuabeRex.Api
{
    internal class PrivateIndividualRecordType : IndividualRecordType
    {
        internal static string SingularName => "Private Individual";
        internal static string PluralName => SingularName + "s";

        public PrivateIndividualRecordType(QuabeRexAddin addin)
            : base(addin,
                "Private Individual",
                SingularName,
                canCreate: true,
                relatedDataRecordTypes: null)
        {
        }
    }
}
