/*
 * Defines the sales ledger record type, giving the shared Sage 50 base the same id and display
 * name and turning off record creation.
 */
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.Sage50Accounts.Api
{
    internal class SalesLedgerRecordType : Sage50AccountsRecordType
    {
        internal static string SingularName => "SalesLedger";

        internal static string PluralName => SingularName + "s";

        public SalesLedgerRecordType(ICrmAddin addin) : base(addin, "SalesLedger", "SalesLedger", false)
        {
        }
    }
}
