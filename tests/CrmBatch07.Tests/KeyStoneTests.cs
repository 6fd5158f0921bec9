using System.Diagnostics;
using System.IO;
using CrmAddin.KeyStone;
using Domain.Tests;
using IXRIRIX.Common.Exceptions;
using Xunit;

namespace CrmBatch07.Tests
{
    // KeyStone Launcher (CrmAddin.KeyStone) starts a program (its "Pop app") with the CRM page of each ringing caller: the test's stand-in
    // for that program is a script that writes down the arguments it was started with.
    [Collection("App")]
    public class KeyStoneTests
    {
        private readonly App _app;

        public KeyStoneTests(App app)
        {
            _app = app;
        }

        [Fact]
        public void StartsThePopAppWithTheCallersPageOncePerCall()
        {
            var dir = Path.Combine(_app.Home, "keystone");
            Directory.CreateDirectory(dir);
            var exe = Path.Combine(dir, "popapp");
            var seen = Path.Combine(dir, "calls.txt");
            File.WriteAllText(exe, $"#!/bin/sh\necho \"$@\" >> '{seen}'\n");
            Process.Start("chmod", $"+x \"{exe}\"").WaitForExit();
            var addin = Crm.Create<KeyStoneLauncherAddin>(_app, "keystone1", ("Pop app", exe), ("Pop args", "https://crm.keystone.example/caller?tel={{tel}}&src=pbx"));
            addin.Load(Crm.Storage(_app, "keystone1")).Wait();
            try
            {
                _app.Demo.SimulateIncomingCall("01632960613");
                App.Until(() => File.Exists(seen) && File.ReadAllText(seen).Contains("1632960613"));
                System.Threading.Thread.Sleep(1000);

                // One start per call; the number is the call's E.164 form, which without a home area is the national one.
                Assert.Matches(@"^https://crm\.keystone\.example/caller\?tel=(\+44|0)1632960613&src=pbx$", File.ReadAllText(seen).Trim());
            }
            finally
            {
                addin.Unload().Wait();
            }
        }

        [Fact]
        public void ABlankAddressIsRefusedAtLoad()
        {
            var addin = Crm.Create<KeyStoneLauncherAddin>(_app, "keystone2", ("Pop app", "/bin/true"));

            Assert.Equal("Configuration required.", Assert.IsType<UserFriendlyException>(Crm.Error(() => addin.Load(Crm.Storage(_app, "keystone2")).Wait())).Message);
        }
    }
}
