using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Addin.AudioConfiguration;
using CoreAudio;
using Domain.Tests;
using Xunit;
using Audio = IXRIRIX.Common.Preferences.Preferences.Audio;

namespace AddinsBatch02.Tests
{
    // A sound device plugged in (CoreAudio's endpoints stand in for the machine's): the user is asked whether to use it.
    [Collection("App")]
    public class AudioConfigurationTests
    {
        private readonly App _app;

        public AudioConfigurationTests(App app)
        {
            _app = app;
        }

        // Plugs in a headset (speaker and microphone endpoints of one USB device) and answers each question; returns how many were asked.
        private static int PlugHeadset(string hardwareId, DialogResult answer)
        {
            var asked = 0;
            Endpoints.Plug(
                new Endpoint { Id = "{0.0.0.00000000}." + hardwareId, HardwareId = hardwareId, Name = "Headset Earphone" },
                new Endpoint { Id = "{0.0.1.00000000}." + hardwareId, HardwareId = hardwareId, Name = "Headset Microphone", Capture = true });
            var quiet = 0;
            while (quiet++ < 20)
            {
                Thread.Sleep(100);
                var box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text == "New audio device" && f.Visible);
                if (box == null)
                    continue;
                asked++;
                quiet = 0;
                box.Invoke(new Action(() => box.DialogResult = answer));
                App.Until(() => !box.Visible);
            }
            return asked;
        }

        private AudioConfigurationAddin Enable()
        {
            Phone.Get(_app);
            var addin = Addins.Get<AudioConfigurationAddin>(_app, "AudioConfigurationAddin");
            Addins.Enable(_app, addin);
            // The add-in manager loads it from the configuration change on its own thread; its Load only subscribes.
            Thread.Sleep(1000);
            return addin;
        }

        [Fact]
        public void PluggedHeadsetBecomesThePreferredDeviceWhenTheUserSaysYes()
        {
            var addin = Enable();
            try
            {
                Audio.Headsets = new[] { new Audio.PrefAudioDeviceInfo { Id = "HDAUDIO\\FUNC_01", Name = "Speakers" } };
                Audio.Microphones = new[] { new Audio.PrefAudioDeviceInfo { Id = "HDAUDIO\\FUNC_01", Name = "Microphone" } };
                var id = "USB\\VID_0B0E&PID_" + Guid.NewGuid().ToString("N");

                Assert.Equal(2, PlugHeadset(id, DialogResult.Yes));

                Assert.Equal(new[] { id, "HDAUDIO\\FUNC_01" }, Audio.Headsets.Select(s => s.Id));
                Assert.Equal("Headset Earphone", Audio.Headsets[0].Name);
                Assert.Equal(new[] { id, "HDAUDIO\\FUNC_01" }, Audio.Microphones.Select(s => s.Id));
            }
            finally
            {
                Addins.Disable(_app, addin);
            }
        }

        [Fact]
        public void NothingIsAskedWhileNoDeviceIsConfiguredOrAfterTheUserSaidNo()
        {
            var addin = Enable();
            try
            {
                Audio.Headsets = new Audio.PrefAudioDeviceInfo[0];
                Audio.Microphones = new Audio.PrefAudioDeviceInfo[0];
                Assert.Equal(0, PlugHeadset("USB\\VID_0B0E&PID_" + Guid.NewGuid().ToString("N"), DialogResult.Yes));
                Assert.Empty(Audio.Headsets);

                Audio.Headsets = new[] { new Audio.PrefAudioDeviceInfo { Id = "HDAUDIO\\FUNC_01", Name = "Speakers" } };
                var id = "USB\\VID_0B0E&PID_" + Guid.NewGuid().ToString("N");
                Assert.Equal(1, PlugHeadset(id, DialogResult.No));
                Assert.Equal(0, PlugHeadset(id, DialogResult.Yes));
                Assert.Equal(new[] { "HDAUDIO\\FUNC_01" }, Audio.Headsets.Select(s => s.Id));
            }
            finally
            {
                Addins.Disable(_app, addin);
            }
        }
    }
}
