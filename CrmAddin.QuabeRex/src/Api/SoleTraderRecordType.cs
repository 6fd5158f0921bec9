/*
 * Creatable individual record type with the id and display name "Sole Trader"; the plural adds
 * "s".
 */
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.QuabeRex.Api
{
    internal class SoleTraderRecordType : IndividualRecordType
    {
        internal static string SingularName => "Sole Trader";
        internal static string PluralName => SingularName + "s";

        public SoleTraderRecordType(QuabeRexAddin addin)
            : base(addin,
                "Sole Trader",
                SingularName,
                canCreate: true,
                relatedDataRecordTypes: null)
        {
        }
    }
}
