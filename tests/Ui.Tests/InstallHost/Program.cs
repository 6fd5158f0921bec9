using System.Collections.Generic;
using IXRIRIX.Common;
using IXRIRIX.Common.Application;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Windows.Platform;

namespace InstallHost
{
    // InstallHost <authorized thumbprints> <version> <download address>: the program's Windows platform (as Program.Main starts
    // it) installs the release whose installer the update window downloaded, as the window's Install hands it over.
    public static class Program
    {
        public static void Main(string[] args)
        {
            Branding.Load(new DictionaryBranding(new Dictionary<string, object> { ["AuthorizedThumbprintsStringArray"] = args[0] }));
            Platform.Initialize(WindowsPlatform.Default);
            Platform.Current.InstallUpdates(new VersionResult(VersionUpdateAction.Optional, args[1], args[2]));
        }
    }
}
