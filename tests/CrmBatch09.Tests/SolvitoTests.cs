using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CrmAddin.Solvito;
using Domain.Tests;
using IXRIRIX.Common.CrmAddin;
using Xunit;

namespace CrmBatch09.Tests
{
    // .SOLVITO (CrmAddin.Solvito): on a ringing call the add-in starts the event reporter (stand-in stubs/Solvito/SOLVITO_TEL, which
    // writes down the number it is given) once per call.
    [Collection("App")]
    public class SolvitoTests
    {
        private readonly App _app;

        public SolvitoTests(App app)
        {
            _app = app;
        }

        private string Log()
        {
            var log = Path.Combine(_app.Home, "solvito_tel.log");
            Environment.SetEnvironmentVariable("SOLVITO_TEL_LOG", log);
            return log;
        }

        private SolvitoAddin Load(string id)
        {
            var reporter = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs/Solvito/SOLVITO_TEL"));
            var addin = Crm.Create<SolvitoAddin>(_app, id);
            Crm.Configure(_app, addin, new Dictionary<string, string>(), c => c.OfType<FilePicker>().Single().Value = reporter);
            addin.Load(Crm.Storage(_app, id)).Wait();
            return addin;
        }

        // Rings a new call, reads the reporter's lines for its number once they have come, and hangs up.
        private string[] Ring(string log, string tel)
        {
            _app.Demo.SimulateIncomingCall(tel);
            App.Until(() => File.Exists(log) && File.ReadAllText(log).Contains(tel.Substring(1)));
            System.Threading.Thread.Sleep(1500);
            _app.Session.MergedCallHub.Hangup(_app.Call(tel)).Wait();
            return File.ReadAllLines(log).Where(l => l.Contains(tel.Substring(1))).ToArray();
        }

        [Fact]
        public void StartsTheReporterWithTheCallersNumberOncePerCall()
        {
            var log = Log();
            var addin = Load("solvito1");

            var lines = Ring(log, "01632960777");
            addin.Unload().Wait();

            Assert.Single(lines);
        }

        // An unloaded add-in starts the reporter no more: only the loaded one does.
        [Fact]
        public void AnUnloadedAddinStartsNoReporter()
        {
            var log = Log();
            Load("solvito2").Unload().Wait();
            var addin = Load("solvito3");

            var lines = Ring(log, "01632960778");
            addin.Unload().Wait();

            Assert.Single(lines);
        }
    }
}
