using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Autofac;
using CrmAddin.Medicom;
using Domain.Tests;
using IXRIRIX.AddinHost;
using IXRIRIX.AddinHost.Models;
using IXRIRIX.Common;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Domain.Models;
using Newtonsoft.Json.Linq;
using Xunit;

namespace CrmBatch02.Tests
{
    // Medicom (CrmAddin.Medicom) against its stand-in (stubs/StubServers/Crm/Medicom.cs): the program branded with the address of Medicom's
    // client certificate, which the add-in fetches at Load; an answered inbound call is then sent once to the configured
    // endpoint, a call that is never answered not at all.
    [Collection("App")]
    public class MedicomTests
    {
        private readonly App _app;

        public MedicomTests(App app)
        {
            _app = app;
            if (!Branding.Current.Has("CrmMedicomCertUrlString"))
                Branding.Load(new DictionaryBranding(new Dictionary<string, object>(App.BrandingValues)
                {
                    ["CrmMedicomCertUrlString"] = "http://127.0.0.1/medicom/cert.pfx",
                    ["CrmMedicomCertPassString"] = "medicom-pfx-1",
                    // Pharmacom's certificate is not handed out here: its download answers 404 Not Found.
                    ["CrmPharmacomCertUrlString"] = "http://127.0.0.1/pharmacom/cert.pfx",
                    ["CrmPharmacomCertPassString"] = "pharmacom-pfx-1",
                }));
        }

        private static JArray Received(string id)
        {
            using (var http = new HttpClient())
                return JArray.Parse(http.GetStringAsync("http://127.0.0.1/medicom/received?ucId=" + Uri.EscapeDataString(id)).Result);
        }

        // Holds the service's answers to the calls it is sent ("hold") or lets them go ("release").
        private static void Service(string what)
        {
            using (var http = new HttpClient())
                http.PostAsync("http://127.0.0.1/medicom/" + what, null).Result.EnsureSuccessStatusCode();
        }

        private Task<MedicomAddin> Load() => Addins.Create<MedicomAddin>(_app, c =>
        {
            c.Set("URL", "http://127.0.0.1/medicom");
            c.Set("API key", "medicom-key-1");
            c.Set("User Id", "desk-4");
        });

        [Fact]
        public async Task SendsAnAnsweredInboundCallOnce()
        {
            var addin = await Load();
            var tel = "01632962" + new Random().Next(100, 999);
            try
            {
                Assert.True(File.Exists(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Medicom", "Medicom.pfx")));
                _app.Demo.SimulateIncomingCall(tel);
                App.Until(() => _app.Call(tel)?.CallState == CallState.Ringing);
                var call = _app.Call(tel);
                await _app.Session.MergedCallHub.Answer(call);
                App.Until(() => Received(call.Id).Count == 1);
                await _app.Session.MergedCallHub.Hangup(_app.Call(tel));
                await Task.Delay(500);

                var sent = Received(call.Id).Single();
                Assert.Equal("desk-4", (string)sent["UserId"]);
                Assert.Equal("medicom-key-1", (string)sent["ApiKey"]);
                Assert.EndsWith(tel.Substring(1), (string)sent["CallerNumber"]);
            }
            finally
            {
                await addin.Unload();
            }
        }

        // While the service is slow to answer one call, a second call answered meanwhile waits in the add-in's event queue;
        // an Unload then drops it: the unloaded add-in sends it not at all.
        [Fact]
        public async Task SendsNoCallOnceItIsUnloaded()
        {
            var addin = await Load();
            var host = _app.Scope.Resolve<IAddinHost>();
            var first = "01632964" + new Random().Next(100, 999);
            var second = "01632965" + new Random().Next(100, 999);
            MergedCallModel call = null;
            var queued = new TaskCompletionSource<bool>();
            EventHandler<AddinHostEventEventArgs> seen = (s, e) =>
            {
                if ((e.Event.Payload as CallsChangedEventModel.CallsChangedModel)?.Calls.Any(c => c.Id == call?.Id && c.CallState == CallState.Connected) == true)
                    queued.TrySetResult(true);
            };
            Service("hold");
            try
            {
                _app.Demo.SimulateIncomingCall(first);
                App.Until(() => _app.Call(first)?.CallState == CallState.Ringing);
                await _app.Session.MergedCallHub.Answer(_app.Call(first));
                App.Until(() => Received(_app.Call(first).Id).Count == 1);
                await _app.Session.MergedCallHub.Hangup(_app.Call(first));
                host.Event += seen;
                _app.Demo.SimulateIncomingCall(second);
                App.Until(() => _app.Call(second)?.CallState == CallState.Ringing);
                call = _app.Call(second);
                await _app.Session.MergedCallHub.Answer(call);
                App.Until(() => queued.Task.IsCompleted);
            }
            finally
            {
                host.Event -= seen;
                await addin.Unload();
                Service("release");
            }
            await Task.Delay(1000);
            await _app.Session.MergedCallHub.Hangup(_app.Call(second));

            Assert.Empty(Received(call.Id));
        }

        [Fact]
        public async Task ACertificateDownloadThatFailsLeavesNoFileAndTheNextLoadStillWorks()
        {
            var file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Pharmacom", "Pharmacom.pfx");
            if (File.Exists(file))
                File.Delete(file);
            Action<BaseControl[]> settings = c =>
            {
                c.Set("URL", "http://127.0.0.1/medicom");
                c.Set("API key", "medicom-key-1");
                c.Set("User Id", "desk-5");
            };

            await (await Addins.Create<PharmacomAddin>(_app, settings)).Unload();
            var kept = File.Exists(file);
            await (await Addins.Create<PharmacomAddin>(_app, settings)).Unload();

            Assert.False(kept);
        }

        [Fact]
        public async Task ACallThatIsNeverAnsweredIsNotSent()
        {
            var addin = await Load();
            var tel = "01632963" + new Random().Next(100, 999);
            try
            {
                _app.Demo.SimulateIncomingCall(tel);
                App.Until(() => _app.Call(tel)?.CallState == CallState.Ringing);
                var call = _app.Call(tel);
                await _app.Session.MergedCallHub.Hangup(call);
                App.Until(() => _app.Call(tel) == null);
                await Task.Delay(500);

                Assert.Empty(Received(call.Id));
            }
            finally
            {
                await addin.Unload();
            }
        }
    }
}
