using System.Collections.Generic;
using IXRIRIX.Common.Branding;

namespace CrmDirectories.Tests
{
    // The program branded with the addresses and keys of the directory services these add-ins read (stand-ins under stubs/StubServers/Crm).
    public static class Directories
    {
        private static readonly Dictionary<string, string> Values = new Dictionary<string, string>
        {
            ["CloudContactsBaseUrlString"] = "https://cloudcontacts.acme.example",
            ["CloudServicesLoginUrlString"] = "https://cloudcontacts.acme.example/login",
            ["OAuthClientIdString"] = "talradex",
            ["OAuthClientSecretString"] = "talradex-secret",
            ["XsiUserAgentString"] = "TalraDex",
        };

        public static void Brand()
        {
            var items = ((DictionaryBranding)Branding.Current).GetItems();
            foreach (var v in Values)
                items[v.Key] = v.Value;
            Branding.Load(new DictionaryBranding(items));
        }
    }
}
