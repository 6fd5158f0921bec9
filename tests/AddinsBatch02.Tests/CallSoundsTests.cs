using System.IO;
using System.Linq;
using Addin.CallSounds;
using CoreAudio;
using Domain.Tests;
using IXRIRIX.Common;
using IXRIRIX.Common.Extensions;
using Xunit;

namespace AddinsBatch02.Tests
{
    // Ring sounds on the default playback device (the machine's speakers, stood in by CoreAudio's endpoints).
    [Collection("App")]
    public class CallSoundsTests
    {
        private readonly App _app;

        public CallSoundsTests(App app)
        {
            _app = app;
        }

        private CallSoundsAddin Enable(string ringingSound)
        {
            var addin = Addins.Get<CallSoundsAddin>(_app, "CallSoundsAddin");
            Addins.Enable(_app, addin, new CallSoundsAddin.Configuration { OnRingingSound = ringingSound }.SerializeToJson());
            // The add-in takes its new settings after the configuration update returns.
            System.Threading.Thread.Sleep(1000);
            while (Endpoint.Told.TryDequeue(out _)) { }
            return addin;
        }

        private void Ring(string tel)
        {
            _app.Demo.SimulateIncomingCall(tel);
            App.Until(() => _app.Call(tel) != null);
        }

        private void HangUp(string tel)
        {
            _app.Session.MergedCallHub.Hangup(_app.Call(tel)).Wait();
            App.Until(() => _app.Call(tel) == null);
        }

        [Fact]
        public void RingSoundPlaysWhileAnIncomingCallRings()
        {
            var wav = Path.Combine(_app.Home, "ring.wav");
            File.WriteAllBytes(wav, new byte[] { 0x52, 0x49, 0x46, 0x46, 36, 0, 0, 0, 0x57, 0x41, 0x56, 0x45 });
            var addin = Enable(wav);
            try
            {
                App.Until(() => UcEnvironment.SipDisableRingingSound);
                Ring("01632960421");
                App.Until(() => Endpoint.Told.Contains("Play Speakers 12 bytes loop"));

                HangUp("01632960421");
                App.Until(() => Endpoint.Told.Contains("Stop Speakers"));
                Assert.Single(Endpoint.Told, t => t.StartsWith("Play"));
            }
            finally
            {
                Addins.Disable(_app, addin);
            }
        }

        [Fact]
        public void DisablingTheAddinGivesThePhoneItsOwnRingBack()
        {
            var wav = Path.Combine(_app.Home, "ring.wav");
            File.WriteAllBytes(wav, new byte[] { 0x52, 0x49, 0x46, 0x46, 36, 0, 0, 0, 0x57, 0x41, 0x56, 0x45 });
            var addin = Enable(wav);
            App.Until(() => UcEnvironment.SipDisableRingingSound);

            Addins.Disable(_app, addin);

            App.Until(() => !UcEnvironment.SipDisableRingingSound);
        }

        [Fact]
        public void MissingSoundFilePlaysNothingAndKeepsThePhonesOwnRing()
        {
            var addin = Enable(Path.Combine(_app.Home, "no-such-ring.wav"));
            try
            {
                Ring("01632960422");
                System.Threading.Thread.Sleep(1000);

                Assert.False(UcEnvironment.SipDisableRingingSound);

                Assert.Empty(Endpoint.Told);
                HangUp("01632960422");
            }
            finally
            {
                Addins.Disable(_app, addin);
            }
        }
    }
}
