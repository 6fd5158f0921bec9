/*
 * Groups three string constants used as party type values: number, sipuser, ext.
 */
namespace CrmAddin.ZalraTor.ZalraTorApi {
    internal static class PartyType
    {
        internal const string Number = "number";
        internal const string SipUser = "sipuser";
        internal const string Ext = "ext";
    }
}
