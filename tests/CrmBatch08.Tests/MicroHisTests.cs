using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using CrmAddin.MicroHis;
using Domain.Tests;
using Xunit;

namespace CrmBatch08.Tests
{
    // MicroHIS (CrmAddin.MicroHis) drives a desktop program, MHCallHandler.exe, on each ringing call: the test's stand-in for it is a
    // script that writes down the arguments it was started with.
    [Collection("App")]
    public class MicroHisTests
    {
        private readonly App _app;

        public MicroHisTests(App app)
        {
            _app = app;
        }

        [Fact]
        public void StartsTheCallHandlerWithTheCallerId()
        {
            var dir = Path.Combine(_app.Home, "microhis");
            Directory.CreateDirectory(dir);
            var exe = Path.Combine(dir, "MHCallHandler");
            var seen = Path.Combine(dir, "calls.txt");
            File.WriteAllText(exe, $"#!/bin/sh\necho \"$@\" >> '{seen}'\n");
            Process.Start("chmod", $"+x \"{exe}\"").WaitForExit();
            var addin = Crm.Create<MicroHisAddin>(_app, "microhis1");
            Crm.Configure(_app, addin, new Dictionary<string, string> { ["Call Handler Exe Path"] = exe });
            addin.Load(Crm.Storage(_app, "microhis1")).Wait();
            try
            {
                _app.Demo.SimulateIncomingCall("01632960777");
                App.Until(() => File.Exists(seen) && File.ReadAllText(seen).Contains("01632960777"));

                Assert.Equal("/callerid=01632960777", File.ReadAllText(seen).Trim());
            }
            finally
            {
                addin.Unload().Wait();
            }
        }
    }
}
