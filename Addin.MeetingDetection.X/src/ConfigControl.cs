/*
 * Shows two settings, a meeting-in-progress checkbox and a destination text box, and moves their
 * values to and from a Configuration string. The constructor creates both wrappers, Load attaches
 * them to the host window, LoadConfig and SaveConfig copy values in each direction, and
 * CreateContent groups both elements under one translated heading.
 */
using Addin.MeetingDetection;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.X.Addin;
using IXRIRIX.Common.X.ConfigContent;
using IXRIRIX.Common.X.Extensions;

namespace Addin.MeetingDetection.X
{
    public partial class ConfigControl : XBaseAddinConfigControl
    {
        public ConfigControl()
        {
            _inProgrCheckBox = ContentElement.CreateWithNewId("CheckBox").WithTitle("When a meeting is in progress", true).CreateWrapper();
            _dstTextBox = ContentElement.CreateWithNewId("TextBox").WithTitle("Destination", true).WithWidth("md").CreateWrapper();
        }

        public override void Load(MyWebWindow.WebWindow? parent)
        {
            base.Load(parent);
            _inProgrCheckBox.Parent = parent;
            _dstTextBox.Parent = parent;
        }

        public override string? SaveConfig()
        {
            return new Configuration()
            {
                WhenAMeetingIsInProgress = _inProgrCheckBox.BoolValue,
                Destination = _dstTextBox.StringValue
            }.Save();
        }

        public override void LoadConfig(string? config)
        {
            // The stored string may be null; only the two properties that SaveConfig writes are
            // read back.
            var conf = Configuration.Load(config);
            _inProgrCheckBox.BoolValue = conf.WhenAMeetingIsInProgress;
            _dstTextBox.StringValue = conf.Destination;
        }

        public override Content[] CreateContent()
        {
            // The page has one section, and it holds both elements in this order.
            return new Content[]
            {
                new Content("SmartBusy for Zoom and GotoMeeting".Translate(), new ContentElement[] {
                    _inProgrCheckBox.Element,
                    _dstTextBox.Element
                })
            };
        }
    }
}
