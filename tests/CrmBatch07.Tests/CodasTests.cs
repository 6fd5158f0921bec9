using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using CrmAddin.Codas;
using Domain.Tests;
using IXRIRIX.Common;
using IXRIRIX.Common.Exceptions;
using Xunit;

namespace CrmBatch07.Tests
{
    // CODAS (CrmAddin.Codas) against its stand-in (stubs/StubServers/Crm/Codas.cs, data stubs/data/codas.json) for caller lookup, and
    // with a script standing in for its event reporter (cticmd.exe), which it starts on each call change.
    [Collection("App")]
    public class CodasTests
    {
        private readonly App _app;

        public CodasTests(App app)
        {
            _app = app;
        }

        private CodasAddin Addin(string id, string key = "codas-token-1", string reporter = "/bin/true")
        {
            var addin = Crm.Create<CodasAddin>(_app, id, ("URL", "https://crm.codas.example"), ("API key", key), ("Enabled", true), ("Path to event reporter (cticmd.exe)", reporter));
            addin.Load(Crm.Storage(_app, id)).Wait();
            return addin;
        }

        [Fact]
        public void FindsTheCallerAndShowsTheRecord()
        {
            var addin = Addin("codas1");
            try
            {
                var harriet = addin.Search(Crm.ByNumber("01632 960441")).Result.Single();
                var dev = addin.Search(Crm.ByNumber("01632 960442")).Result.Single();
                addin.DoAction(addin.GetActions(harriet).Single(a => a.Action == "ShowRecord")).Wait();

                Assert.Equal("Harriet Oakes", harriet.ContactName);
                Assert.Equal("Dev Patel", dev.ContactName);
                Assert.Equal(2, harriet.TelephoneNumbers.Count());
                Assert.Contains("https://crm.codas.example/contact/Customer/4101/account-information", _app.Desktop.Opened);
                Assert.Empty(addin.Search(Crm.ByNumber("01632 960999")).Result);
            }
            finally
            {
                addin.Unload().Wait();
            }
        }

        // A script standing in for the event reporter: it writes its arguments, a line a start, to the file returned.
        private string Reporter(string name, out string exe)
        {
            var dir = Path.Combine(_app.Home, name);
            Directory.CreateDirectory(dir);
            exe = Path.Combine(dir, "cticmd");
            var seen = Path.Combine(dir, "events.txt");
            File.WriteAllText(exe, $"#!/bin/sh\necho \"$@\" >> '{seen}'\n");
            Process.Start("chmod", $"+x \"{exe}\"").WaitForExit();
            return seen;
        }

        [Fact]
        public void StartsTheEventReporterForARingingAndAMissedCall()
        {
            var seen = Reporter("codas", out var exe);
            var addin = Addin("codas2", reporter: exe);
            try
            {
                _app.Demo.SimulateIncomingCall("01632960443");
                App.Until(() => _app.Call("01632960443")?.CallState == CallState.Ringing);
                var call = _app.Call("01632960443");
                App.Until(() => File.Exists(seen) && File.ReadAllText(seen).Contains("/ev:ring"));
                _app.Session.MergedCallHub.Hangup(call).Wait();
                App.Until(() => File.ReadAllText(seen).Contains("/ev:missed"));

                var lines = File.ReadAllLines(seen);
                Assert.StartsWith($"/inf:galnotec /ev:ring /dir:in /id:{call.Id} /caller:", lines.First());
                Assert.Contains("960443", lines.First());
                Assert.StartsWith($"/inf:galnotec /ev:missed /dir:in /id:{call.Id} /caller:", lines.Single(l => l.Contains("/ev:missed")));
                Assert.Contains(" /dur:", lines.Single(l => l.Contains("/ev:missed")));
            }
            finally
            {
                addin.Unload().Wait();
            }
        }

        // An unloaded add-in starts the reporter no more: a ring starts it once, from the loaded one.
        [Fact]
        public void AnUnloadedAddinStartsNoReporter()
        {
            var seen = Reporter("codas4", out var exe);
            Addin("codas4", reporter: exe).Unload().Wait();
            var addin = Addin("codas5", reporter: exe);
            try
            {
                _app.Demo.SimulateIncomingCall("01632960444");
                App.Until(() => File.Exists(seen) && File.ReadAllText(seen).Contains("/ev:ring"));
                System.Threading.Thread.Sleep(1500);
                _app.Session.MergedCallHub.Hangup(_app.Call("01632960444")).Wait();

                Assert.Single(File.ReadAllLines(seen), l => l.Contains("/ev:ring"));
            }
            finally
            {
                addin.Unload().Wait();
            }
        }

        // A refused key fails the search, not the load, so the call events are still reported.
        [Fact]
        public void AWrongApiKeyFailsTheSearchNotTheLoad()
        {
            var addin = Addin("codas3", "wrong");
            try
            {
                var error = Crm.Error(() => addin.Search(Crm.ByNumber("01632 960441")).Wait());

                Assert.Equal(HttpStatusCode.Unauthorized, Assert.IsType<HttpResponseException>(error).StatusCode);
            }
            finally
            {
                addin.Unload().Wait();
            }
        }
    }
}
