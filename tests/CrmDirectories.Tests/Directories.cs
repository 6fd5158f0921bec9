using System.Collections.Generic;
using IXRIRIX.Common.Branding;
using Domain.Tests;

namespace CrmDirectories.Tests
{
    // The program branded with the addresses of the directory services these add-ins read (stand-ins under stubs/StubServers/Crm).
    public static class Directories
    {
        public static void Brand()
        {
            if (!Branding.Current.Has("CloudContactsBaseUrlString"))
                Branding.Load(new DictionaryBranding(new Dictionary<string, object>(App.BrandingValues)
                {
                    ["CloudContactsBaseUrlString"] = "https://cloudcontacts.acme.example",
                    ["CloudServicesLoginUrlString"] = "https://cloudcontacts.acme.example/login",
                }));
        }
    }
}
