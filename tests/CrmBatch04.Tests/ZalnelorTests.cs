using System;
using System.IO;
using CrmAddin.Zalnelor;
using Domain.Tests;
using Xunit;

namespace CrmBatch04.Tests
{
    // Zalnelor (CrmAddin.Zalnelor) hands each ringing incoming call's number to the practice program through a file, phone_call.txt in
    // the local application data folder, which that program reads: the test reads it in its place.
    [Collection("App")]
    public class ZalnelorTests
    {
        private readonly App _app;

        public ZalnelorTests(App app)
        {
            _app = app;
        }

        [Fact]
        public void WritesTheRingingCallersNumberForThePracticeProgram()
        {
            var file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "phone_call.txt");
            File.Delete(file);
            var addin = Crm.Loaded<ZalnelorAddin>(_app, "zalnelor1");
            try
            {
                _app.Demo.SimulateIncomingCall("01632960555");
                App.Until(() => File.Exists(file) && File.ReadAllText(file).Trim().Length > 0);

                Assert.Equal("+441632960555", File.ReadAllText(file).Trim());
            }
            finally
            {
                _app.Session.MergedCallHub.Hangup(_app.Call("01632960555")).Wait();
                addin.Unload().Wait();
            }
        }
    }
}
