/*
 * Creatable record type with the id and display name "Registered Charity", using the individual
 * field maps, so no company name is sent.
 */
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.QuabeRex.Api
{
    internal class RegisteredCharityRecordType : IndividualRecordType
    {
        internal static string SingularName => "Registered Charity";
        /// <summary>
        /// Spelt out, because appending "s" would give a wrong plural.
        /// </summary>
        internal static string PluralName => "Registered Charities";

        public RegisteredCharityRecordType(QuabeRexAddin addin)
            : base(addin,
                "Registered Charity",
                SingularName,
                canCreate: true,
                relatedDataRecordTypes: null)
        {
        }
    }
}
