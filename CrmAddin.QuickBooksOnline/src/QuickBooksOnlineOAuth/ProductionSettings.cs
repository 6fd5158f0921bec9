/*
 * Holds the production OAuth credentials and the production API and web addresses, which the
 * add-in uses whenever the Sandbox setting is off.
 */
namespace CrmAddin.QuickBooksOnline.QuickBooksOnlineOAuth
{
    internal static class ProductionSettings
    {
        // https://intuit.github.io/QuickBooks-V3-DotNET-SDK/HOWTO_OAuth_2.0.html#obtain-values-for-application-connection
        public const string CLIENT_ID = "YOUR_PRODUCTION_CLIENT_ID";
        public const string CLIENT_SECRET = "YOUR_PRODUCTION_CLIENT_SECRET";

        public static string API_URL = @"https://quickbooks.api.intuit.com";
        public static string POP_URL = @"https://qbo.intuit.com";
    }
}
