using System;
using System.Collections.Generic;
using System.IO;
using CrmAddin.Beldaro;
using Domain.Tests;
using IXRIRIX.Domain.Models;
using Xunit;

namespace CrmBatch11.Tests
{
    // Beldaro (CrmAddin.Beldaro) hands the number of a ringing external inbound call to the Beldaro program through phone_call.txt in
    // the LocalLow application data folder; outgoing calls are left out by its default direction filter.
    [Collection("App")]
    public class BeldaroTests
    {
        private readonly App _app;

        public BeldaroTests(App app)
        {
            _app = app;
        }

        [Fact]
        public void WritesTheNumberOfARingingInboundCallOnly()
        {
            // The program runs on the Windows platform, where the file goes to LocalLow (which Windows always has).
            var folder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "Low";
            Directory.CreateDirectory(folder);
            var file = Path.Combine(folder, "phone_call.txt");
            File.Delete(file);
            var addin = Crm.Create<BeldaroAddin>(_app, "beldaro1");
            Crm.Configure(_app, addin, new Dictionary<string, string>());
            addin.Load(Crm.Storage(_app, "beldaro1")).Wait();
            var hub = _app.Session.MergedCallHub;
            try
            {
                hub.MakeCall("0800500777", null).Wait();
                App.Until(() => _app.Call("0800500777") != null);
                hub.Hangup(_app.Call("0800500777")).Wait();
                _app.Demo.SimulateIncomingCall("01632960444");
                App.Until(() => File.Exists(file));
                System.Threading.Thread.Sleep(300);

                Assert.EndsWith("1632960444", File.ReadAllText(file).Trim());
            }
            finally
            {
                if (_app.Call("01632960444") is MergedCallModel call)
                    hub.Hangup(call).Wait();
                addin.Unload().Wait();
            }
        }
    }
}
