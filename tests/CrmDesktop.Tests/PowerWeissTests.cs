using System.Collections.Generic;
using System.IO;
using System.Linq;
using CrmAddin.PowerWeiss;
using Domain.Tests;
using IXRIRIX.Domain;
using IXRIRIX.Domain.Models;
using Microsoft.Win32;
using Xunit;

namespace CrmDesktop.Tests
{
    // PowerWeiss (CrmAddin.PowerWeiss) logs each call for the PowerWeiss program in a file whose path it leaves in the registry
    // (HKCU\software\Galnotec\UC PowerweissLogFile), one "id,time,number,direction" line per call.
    [Collection("App")]
    public class PowerWeissTests
    {
        private readonly App _app;

        public PowerWeissTests(App app)
        {
            _app = app;
        }

        private string[] Lines(string tel)
        {
            var file = (string)Registry.GetValue(@"HKEY_CURRENT_USER\software\Galnotec\UC", "PowerweissLogFile", null);
            return File.ReadAllLines(file).Where(l => l.Contains(tel)).ToArray();
        }

        private void WithAddin(System.Action<MergedCallHub> run)
        {
            var addin = Crm.Create<PowerWeissAddin>(_app, "powerweiss1");
            Crm.Configure(_app, addin, new Dictionary<string, string>());
            addin.Load(Crm.Storage(_app, "powerweiss1")).Wait();
            try
            {
                run(_app.Session.MergedCallHub);
            }
            finally
            {
                addin.Unload().Wait();
            }
        }

        private void HangUp(MergedCallHub hub, string tel)
        {
            if (_app.Call(tel) is MergedCallModel call)
                hub.Hangup(call).Wait();
        }

        [Fact]
        public void LogsAnIncomingCall()
        {
            WithAddin(hub =>
            {
                try
                {
                    _app.Demo.SimulateIncomingCall("01632960555");
                    App.Until(() => Lines("1632960555").Length > 0);

                    var fields = Assert.Single(Lines("1632960555")).Split(',');
                    Assert.Equal(_app.Call("01632960555").Id, fields[0]);
                    Assert.Equal("INCOMING", fields[3]);
                }
                finally
                {
                    HangUp(hub, "01632960555");
                }
            });
        }

        [Fact]
        public void LogsAnOutgoingCallOnceThroughItsStates()
        {
            WithAddin(hub =>
            {
                try
                {
                    hub.MakeCall("0800500666", null).Wait();
                    App.Until(() => Lines("800500666").Length > 0);
                    System.Threading.Thread.Sleep(500);

                    Assert.EndsWith(",OUTGOING", Assert.Single(Lines("800500666")));
                }
                finally
                {
                    HangUp(hub, "0800500666");
                }
            });
        }
    }
}
