/*
 * Builds the add-in's settings page from two check boxes and a destination text box, and maps them
 * to a Configuration object. SaveConfig reads the widgets into a Configuration and serializes it
 * with Save, while LoadConfig parses a string with Configuration.Load and writes its values back
 * into the widgets. Load attaches each widget wrapper to the host window.
 */
using IXRIRIX.Common.X.Addin;
using MyWebWindow;
using IXRIRIX.Common.X.ConfigContent;
using IXRIRIX.Common.X.Extensions;
using IXRIRIX.Common.Extensions;

namespace Addin.SmartBusy.X
{
    internal class ConfigControl : XBaseAddinConfigControl
    {
        /// <summary>
        /// Created once in the constructor, so SaveConfig, LoadConfig and CreateContent all work on
        /// the same widget instances.
        /// </summary>
        private readonly ContentElementWrapper _onConfCheckBox, _atAllTimesCheckBox, _dstTextBox;

        public ConfigControl()
        {
            _onConfCheckBox = ContentElement.CreateWithNewId("CheckBox").WithTitle("When user on a call or conference").CreateWrapper();
            _atAllTimesCheckBox = ContentElement.CreateWithNewId("CheckBox").WithTitle("At other times when busy or do not disturb").CreateWrapper();
            _dstTextBox = ContentElement.CreateWithNewId("TextBox").WithTitle("Destination").WithWidth("md").CreateWrapper();
        }

        public override void Load(WebWindow parent)
        {
            base.Load(parent);

            // Each wrapper is pointed at the window passed to Load, after the base class has done
            // its own loading.
            _onConfCheckBox.Parent = parent;
            _atAllTimesCheckBox.Parent = parent;
            _dstTextBox.Parent = parent;
        }

        public override string SaveConfig()
        {
            // Each setting comes straight from one widget.
            var config = new Configuration
            {
                OnCallOrConference = _onConfCheckBox.BoolValue,
                WhenBusyOrDnd = _atAllTimesCheckBox.BoolValue,
                Destination = _dstTextBox.StringValue
            };

            return config.Save();
        }

        public override void LoadConfig(string config)
        {
            // Whatever Configuration.Load returns is copied field by field into the widgets.
            var c = Configuration.Load(config);

            _onConfCheckBox.BoolValue = c.OnCallOrConference;
            _atAllTimesCheckBox.BoolValue = c.WhenBusyOrDnd;

            _dstTextBox.StringValue = c.Destination;
        }

        /// <summary>
        /// A single page is returned, with a translated title and the elements listed in display
        /// order.
        /// </summary>
        public override Content[] CreateContent() => new Content[] {
            new Content ("SmartBusy for Teams".Translate(), new ContentElement[] {
            _onConfCheckBox.Element,
            _atAllTimesCheckBox.Element,
            _dstTextBox.Element })
            };
    }
}
