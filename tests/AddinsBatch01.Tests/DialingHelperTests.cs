using System;
using System.Linq;
using Addin.DialingHelper;
using Addin.DialingHelper.X;
using Domain.Tests;
using Xunit;

namespace AddinsBatch01.Tests
{
    [Collection("App")]
    public class DialingHelperTests
    {
        private readonly App _app;

        public DialingHelperTests(App app)
        {
            _app = app;
        }

        [Fact]
        public void TurnsTheCallToAndTapiHandlersOnAndOff()
        {
            var addin = Addins.Get<XDialingHelperAddin>(_app, BaseDialingHelperAddin.AddinId);
            Addins.Enable(_app, addin, new Configuration().Save());

            foreach (var kind in new[] { DialingHelperKind.CallTo, DialingHelperKind.TapiHandler })
            {
                addin.Enable(true, kind).Wait();
                Assert.True(addin.CheckEnabled(kind).Result);
                addin.Enable(false, kind).Wait();
                Assert.False(addin.CheckEnabled(kind).Result);
            }
        }

        [Fact]
        public void OpensTheBrowserExtensionDownload()
        {
            var addin = Addins.Get<XDialingHelperAddin>(_app, BaseDialingHelperAddin.AddinId);
            var cfg = new Configuration();
            cfg.Browsers["BrowserChrome"] = new Configuration.BrowserInfo { Name = "Chrome", Link = "https://example.com/ext/chrome" };
            cfg.Browsers["BrowserFirefox"] = new Configuration.BrowserInfo { Name = "Firefox", Link = "https://example.com/ext/firefox" };
            Addins.Enable(_app, addin, cfg.Save());

            addin.DowloadExtension(cfg.Browsers["BrowserFirefox"].Link);

            Assert.Contains("https://example.com/ext/firefox", _app.Desktop.Opened);
        }

        [Fact]
        public void RefusesAnUnknownHelper()
        {
            var addin = Addins.Get<XDialingHelperAddin>(_app, BaseDialingHelperAddin.AddinId);

            Assert.Throws<NotSupportedException>(() => addin.Enable(true, (DialingHelperKind)7).GetAwaiter().GetResult());
        }
    }
}
