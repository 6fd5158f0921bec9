/*
 * Builds the Microsoft Teams settings panel as up to three checkboxes for placing calls, fetching
 * presence and publishing an "In a call" state. Which boxes exist is fixed once in the constructor
 * from branding flags, and each later method skips any box left null. LoadConfig parses a stored
 * configuration string into the boxes, SaveConfig serializes their current values back into one,
 * and CreateContent hands the existing boxes to the host as a single group.
 */
using System.Collections.Generic;
using System.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.Addin.Graph;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.X.Addin;
using IXRIRIX.Common.X.ConfigContent;
using IXRIRIX.Common.X.Extensions;
using MyWebWindow;

namespace Addin.Graph.X
{
    class ConfigControl : XBaseAddinConfigControl
    {
        private readonly ContentElementWrapper _useForPresenceCheckBox;
        private readonly ContentElementWrapper _allowCallsCheckBox;
        private readonly ContentElementWrapper _pubStateCheckBox;

        private const string BetaText = "(Uses beta Graph API)";

        public ConfigControl()
        {
            // Branding is read only here, so the set of boxes stays fixed for this control's
            // lifetime.
            var useBeta = Branding.Graph.UseBeta.Value;
            var callingOnly = Branding.Graph.CallingOnly.Value;
            var excludedDevices = Branding.Other.ExcludeTelephonyDevices.Value;

            // With the beta flag on, both presence titles get a space plus the translated note
            // appended, e.g. "Use for presence (Uses beta Graph API)"; otherwise nothing is added.
            var betaText = useBeta ? " " + BetaText.Translate() : string.Empty;

            // The calls box exists only when Teams is not among the excluded telephony devices.
            if (!excludedDevices.Contains(DeviceType.Teams))
            {
                _allowCallsCheckBox = ContentElement.CreateWithNewId("CheckBox")
                                                    .WithTitle("Allow calls to be made", true)
                                                    .CreateWrapper();
            }
            // A calling-only branding leaves both presence-related boxes null.
            if (!callingOnly)
            {
                _useForPresenceCheckBox = ContentElement.CreateWithNewId("CheckBox")
                                                        .WithTitle("Use for presence".Translate() + betaText, false)
                                                        .CreateWrapper();
                _pubStateCheckBox = ContentElement.CreateWithNewId("CheckBox")
                                                  .WithTitle("Publish \"In a call\" state".Translate() + betaText, false)
                                                  .CreateWrapper();
            }
        }

        public override void Disable()
        {
            _useForPresenceCheckBox?.UpdateEnabled(false);
            _allowCallsCheckBox?.UpdateEnabled(false);
            _pubStateCheckBox?.UpdateEnabled(false);
        }

        /// <summary>
        /// The base load runs first, then each created wrapper is given the same parent window.
        /// </summary>
        public override void Load(WebWindow parent)
        {
            base.Load(parent);
            if (_useForPresenceCheckBox != null)
                _useForPresenceCheckBox.Parent = parent;
            if (_allowCallsCheckBox != null)
                _allowCallsCheckBox.Parent = parent;
            if (_pubStateCheckBox != null)
                _pubStateCheckBox.Parent = parent;
        }

        public override void LoadConfig(string config)
        {
            // The three stored flags map one-to-one onto the boxes; flags for absent boxes are
            // ignored.
            var configuration = Configuration.Load(config);
            if (_allowCallsCheckBox != null)
                _allowCallsCheckBox.BoolValue = configuration.AllowCalls;
            if (_useForPresenceCheckBox != null)
                _useForPresenceCheckBox.BoolValue = configuration.FetchAvailability;
            if (_pubStateCheckBox != null)
                _pubStateCheckBox.BoolValue = configuration.PublishOnACall;
        }

        public override string SaveConfig()
        {
            // Absent boxes save as false, so under calling-only branding FetchAvailability and
            // PublishOnACall are always written false, overwriting any earlier true.
            var configuration = new Configuration
            {
                AllowCalls = _allowCallsCheckBox?.BoolValue ?? false,
                FetchAvailability = _useForPresenceCheckBox?.BoolValue ?? false,
                PublishOnACall = _pubStateCheckBox?.BoolValue ?? false,
            };
            return configuration.Save();
        }

        public override Content[] CreateContent()
        {
            var elements = new List<ContentElement>();

            // Display order is presence, calls, publish, which differs from the construction
            // order.
            if (_useForPresenceCheckBox != null)
                elements.Add(_useForPresenceCheckBox.Element);
            if (_allowCallsCheckBox != null)
                elements.Add(_allowCallsCheckBox.Element);
            if (_pubStateCheckBox != null)
                elements.Add(_pubStateCheckBox.Element);

            return new[] { new Content("Microsoft Teams".Translate(), elements.ToArray()) };
        }
    }
}
