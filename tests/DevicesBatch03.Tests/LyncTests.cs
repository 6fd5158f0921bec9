using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Domain.Tests;
using IXRIRIX.Common;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Device.Features;
using Microsoft.Lync.Model;
using Microsoft.Lync.Model.Conversation;
using Microsoft.Lync.Model.Conversation.AudioVideo;
using Xunit;

namespace DevicesBatch03.Tests
{
    // Device.Lync against stubs/LyncSdk (the Lync client SDK): the desktop client is a process named "lync" and the SDK's
    // client signed in as Alice; LyncStandIn lets calls come in and the far end answer.
    [Collection("App")]
    public class LyncTests
    {
        private readonly App _app;

        public LyncTests(App app)
        {
            _app = app;
        }

        // The desktop client's process, which the device looks for by name.
        private static Process StartClientProcess()
        {
            var dir = Path.Combine(Path.GetTempPath(), "lync-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            var exe = Path.Combine(dir, "lync");
            File.Copy("/bin/sleep", exe);
            Process.Start("chmod", "+x " + exe).WaitForExit();
            return Process.Start(exe, "600");
        }

        private IDevice Load() => Devices.Load(_app, DeviceType.Lync, new DeviceLoadInfo { Id = "lync-" + Guid.NewGuid().ToString("N") });

        private static Conversation ConversationOf(Call call) => LyncClient.GetClient(false).ConversationManager.Conversations.Single(c => c.Participants[1].Contact.Uri == call.RemoteParty.Tel);

        [Fact]
        public void MakesAnswersHoldsTransfersAndHangsUpCallsInTheClient()
        {
            var process = StartClientProcess();
            LyncStandIn.SignIn("sip:alice@lync.example", "Alice Adams");
            var lync = Load();
            try
            {
                App.Until(() => lync.IsReady);
                Assert.Equal("Alice Adams", lync.OwnerContactExt.DisplayName);
                var phone = lync.TelephonyFeature();

                var dest = "tel:+44" + DateTime.UtcNow.Ticks % 100000000;
                var call = phone.MakeCall(dest).Result;
                Assert.Equal(CallState.Dialing, call.CallState);
                var conversation = ConversationOf(call);
                LyncStandIn.Answer(conversation);
                App.Until(() => call.CallState == CallState.Connected);
                call.Hold().Wait();
                App.Until(() => call.CallState == CallState.Held);
                call.Unhold().Wait();
                App.Until(() => call.CallState == CallState.Connected);
                call.SendDigits("42#").Wait();
                Assert.Equal("42#", ((AVModality)conversation.Modalities[ModalityTypes.AudioVideo]).AudioChannel.Tones);
                call.Hangup().Wait();
                App.Until(() => phone.Calls.Length == 0);

                // A call comes in, is answered and handed on to another number.
                var incoming = LyncStandIn.IncomingCall("tel:+4930123456", "Dora Diaz");
                App.Until(() => Devices.CallTo(lync, "tel:+4930123456") != null);
                var inCall = Devices.CallTo(lync, "tel:+4930123456");
                Assert.Equal(CallDirection.Incoming, inCall.Direction);
                inCall.Answer().Wait();
                App.Until(() => inCall.CallState == CallState.Connected);
                phone.TransferBlind(inCall, "+442071009999", null).Wait();
                Assert.Contains("442071009999", incoming.Modalities[ModalityTypes.AudioVideo].TransferredTo);
                App.Until(() => phone.Calls.Length == 0);
            }
            finally
            {
                Devices.Unload(_app, lync);
                LyncStandIn.Quit();
                process.Kill();
            }
        }

        [Fact]
        public void WithoutTheClientRunningTheDeviceIsOffline()
        {
            LyncStandIn.Quit();
            Exception error = null;
            var lync = Devices.Load(_app, DeviceType.Lync, new DeviceLoadInfo { Id = "lync-" + Guid.NewGuid().ToString("N") }, d => d.KeepAlive += (s, e) => error = error ?? e.Error);
            try
            {
                App.Until(() => error != null);
                Assert.Contains("not running", error.Message);
                Assert.False(lync.IsReady);
                Assert.Equal(HookState.Offline, lync.TelephonyFeature().HookState);
            }
            finally
            {
                Devices.Unload(_app, lync);
            }
        }
    }
}
