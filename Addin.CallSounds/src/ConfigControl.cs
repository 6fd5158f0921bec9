using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.X.Addin;
using IXRIRIX.Common.X.ConfigContent;
using IXRIRIX.Common.X.Extensions;
using MyWebWindow;

namespace Addin.CallSounds
{
    // The add-in's settings page: mute option and the two sound files.
    internal class ConfigControl : XBaseAddinConfigControl
    {
        private readonly ContentElementWrapper _muteCheckBox;
        private readonly ContentElementWrapper _ringingTextBox;
        private readonly ContentElementWrapper _waitingTextBox;

        public ConfigControl(CallSoundsAddin addin)
        {
            _muteCheckBox = ContentElement.CreateWithNewId("CheckBox").WithTitle("Mute speaker while on a call").CreateWrapper();
            _ringingTextBox = ContentElement.CreateWithNewId("TextBox").WithTitle("Ringing sound").WithWidth("md").CreateWrapper();
            _waitingTextBox = ContentElement.CreateWithNewId("TextBox").WithTitle("Call waiting sound").WithWidth("md").CreateWrapper();
        }

        public override void Load(WebWindow parent)
        {
            base.Load(parent);
            _muteCheckBox.Parent = parent;
            _ringingTextBox.Parent = parent;
            _waitingTextBox.Parent = parent;
        }

        public override void LoadConfig(string config)
        {
            var c = config.IsNullOrEmpty() ? new CallSoundsAddin.Configuration() : config.DeserializeFromJson<CallSoundsAddin.Configuration>();
            _muteCheckBox.BoolValue = c.MuteSpeaker;
            _ringingTextBox.StringValue = c.OnRingingSound;
            _waitingTextBox.StringValue = c.CallWaitingSound;
        }

        public override string SaveConfig() => new CallSoundsAddin.Configuration
        {
            MuteSpeaker = _muteCheckBox.BoolValue,
            OnRingingSound = _ringingTextBox.StringValue,
            CallWaitingSound = _waitingTextBox.StringValue
        }.SerializeToJson();

        public override Content[] CreateContent() => new[]
        {
            new Content("Call sounds", new[] { _muteCheckBox.Element, _ringingTextBox.Element, _waitingTextBox.Element })
        };
    }
}
