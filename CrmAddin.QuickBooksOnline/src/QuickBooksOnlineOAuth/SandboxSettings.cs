using IXRIRIX.Common.Extensions;

#pragma warning disable S1075

#pragma warning disable S2068 // Credentials should not be hard-coded

namespace CrmAddin.QuickBooksOnline.QuickBooksOnlineOAuth
{
    internal static class SandboxSettings
    {
        #region OAuth2 related settings

        /// <summary>
        /// As consts, these values are compiled into each caller.
        /// </summary>
        public const string CLIENT_ID = "YOUR_SANDBOX_CLIENT_ID";
        public const string CLIENT_SECRET = "YOUR_SANDBOX_CLIENT_SECRET";

        #endregion OAuth2 related settings

        #region API related settings

        //For Sandbox
        public static string API_URL = "https://sandbox-quickbooks.api.intuit.com";

        //Singed in link of  Shortcuts from Popup
        public static string POP_URL = "https://sandbox.qbo.intuit.com";

        #endregion API related settings
    }
}
