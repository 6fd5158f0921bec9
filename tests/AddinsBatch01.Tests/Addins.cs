using System.Linq;
using Autofac;
using Domain.Tests;
using IXRIRIX.Common;
using IXRIRIX.Common.Addin;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.X.Addin;
using IXRIRIX.Domain.Managers;
using Xunit;

namespace AddinsBatch01.Tests
{
    // The program's own joining of an add-in: found by TypeEnumerator2, registered by the Bootstrapper, its settings page
    // saved into the configuration's add-in entry, which the AddinManager reads to Load it.
    public static class Addins
    {
        private static bool _branded;

        // A branding names the add-ins it ships and the configuration provider (TalraDex's names UcServerProvider); the harness's branding names neither yet.
        private static void Brand(App app)
        {
            if (_branded) return;
            _branded = true;
            App.BrandingValues["ProviderConfigurationString"] = Device.UcServer.UcServerProvider.ProviderId;
            foreach (var a in new[] { "Hotkey", "Bluetooth", "Busylight", "MeetingDetection", "Events", "SmartBusy", "CallSounds" })
                App.BrandingValues["General" + a + "AddinEnabledBoolean"] = a == "Events" || a == "SmartBusy" || a == "CallSounds" ? "false" : "true";
            IXRIRIX.Common.Branding.Branding.Load(new IXRIRIX.Common.Branding.DictionaryBranding(App.BrandingValues));
            app.Session.LoadConfiguration().Wait();
        }

        public static T Get<T>(App app, string id) where T : IAddin
        {
            Brand(app);
            Assert.Contains(TypeEnumerator2.Addins, e => e.Type == typeof(T));
            return Assert.IsType<T>(app.Scope.Resolve<IAddinManager>().FindAddinById(id));
        }

        // Opens the add-in's settings page, lets the test fill it, saves it into the configuration with the add-in enabled.
        public static IXAddinConfigControl Enable(App app, IAddin addin, string config = null, System.Action<IXAddinConfigControl> fill = null)
        {
            var cfg = app.Session.GetConfigurationBlob();
            var page = addin.CreateConfigControl() as IXAddinConfigControl;
            Assert.NotNull(page);
            Assert.NotEmpty(page.CreateContent().SelectMany(c => c.Elements));
            page.LoadConfig(config);
            fill?.Invoke(page);
            cfg.Addins[addin.Id] = new ConfigurationBlob.AddinBlob { Enabled = true, Configuration = page.SaveConfig() ?? config };
            app.Session.UpdateConfiguration(cfg).Wait();
            return page;
        }

        public static void Disable(App app, IAddin addin)
        {
            var cfg = app.Session.GetConfigurationBlob();
            cfg.Addins.Remove(addin.Id);
            app.Session.UpdateConfiguration(cfg).Wait();
        }
    }
}
