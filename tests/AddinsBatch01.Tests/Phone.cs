using System.Linq;
using Domain.Tests;
using IXRIRIX.Common;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Device.ProfileSettings;

namespace AddinsBatch01.Tests
{
    // The user's SIP line at the PBX (stand-in): it keeps the user's presence and call settings, which the busy rules change
    // (forwarding always, as the branding picks forwarding over do-not-disturb).
    public static class Phone
    {
        private static SipPhone.SipPhone _phone;

        public static SipPhone.SipPhone Get(App app)
        {
            lock (typeof(Phone))
            {
                if (_phone != null) return _phone;
                App.BrandingValues["PeersMonitorPeerDevicesStringArray"] = "Sip";
                App.BrandingValues["PeersAvailabilityDevicesStringArray"] = "Sip";
                App.BrandingValues["SmartBusyAsDndBoolean"] = "false";
                IXRIRIX.Common.Branding.Branding.Load(new IXRIRIX.Common.Branding.DictionaryBranding(App.BrandingValues));
                var phone = new SipPhone.SipPhone();
                phone.Load(new DeviceLoadInfo { Id = "sip1", DeviceType = DeviceType.Sip }).Wait();
                app.Session.DeviceHub.AddDevice(phone);
                App.Until(() => phone.IsReady);
                return _phone = phone;
            }
        }

        // Forwarding always as the PBX has it now: its destination when on, else null.
        public static string Forwarding(this SipPhone.SipPhone phone)
        {
            var cfa = (CallForwardingAlwaysProfileSetting)phone.Settings[typeof(CallForwardingAlwaysProfileSetting)];
            return cfa.Enabled ? cfa.Destination : null;
        }
    }
}
