/*
 * Defines the purchase ledger record type, giving the shared Sage 50 base the same id and display
 * name and turning off record creation.
 */
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.Sage50Accounts.Api
{
    internal class PurchaseLedgerRecordType : Sage50AccountsRecordType
    {
        internal static string SingularName => "PurchaseLedger";

        internal static string PluralName => SingularName + "s";

        public PurchaseLedgerRecordType(ICrmAddin addin) : base(addin, "PurchaseLedger", "PurchaseLedger", false)
        {
        }
    }
}
