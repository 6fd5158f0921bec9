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
    // .SOLVITO (183): on a ringing call the add-in starts the event reporter (stand-in stubs/Solvito/SOLVITO_TEL, which
    // writes down the number it is given) once per call.
    [Collection("App")]
    public class SolvitoTests
    {
        private readonly App _app;

        public SolvitoTests(App app)
        {
            _app = app;
        }

        [Fact]
        public void StartsTheReporterWithTheCallersNumberOncePerCall()
        {
            var log = Path.Combine(_app.Home, "solvito_tel.log");
            Environment.SetEnvironmentVariable("SOLVITO_TEL_LOG", log);
            var reporter = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs/Solvito/SOLVITO_TEL"));
            var addin = Crm.Create<SolvitoAddin>(_app, "solvito1");
            Crm.Configure(_app, addin, new Dictionary<string, string>(), c => c.OfType<FilePicker>().Single().Value = reporter);
            addin.Load(Crm.Storage(_app, "solvito1")).Wait();

            _app.Demo.SimulateIncomingCall("01632960777");
            App.Until(() => File.Exists(log) && File.ReadAllText(log).Contains("1632960777"));
            System.Threading.Thread.Sleep(1500);
            addin.Unload().Wait();

            Assert.Single(File.ReadAllLines(log), l => l.Contains("1632960777"));
        }
    }
}
