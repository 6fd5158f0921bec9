/*
 * Declares a device and a factory that creates one per DeviceType. A device is loaded from a
 * DeviceLoadInfo and unloaded, optionally with reset. It reports readiness, keep-alive and owner
 * contact changes through events, and hands out features by FeatureType.
 */
using System;
using System.Threading.Tasks;
using IXRIRIX.Common.Contacts;
using IXRIRIX.Common.Device.Features;
using IXRIRIX.Common.EventArgs;
using IXRIRIX.Common.Localization;

namespace IXRIRIX.Common.Device {
    public interface IDeviceFactory {
        IDevice CreateDeviceByType(DeviceType deviceType);
    }
    public interface IDevice {
        string Id { get; }
        bool IsLoaded { get; }
        bool IsVirtual { get; }
        event System.EventHandler<ReadyChangedEventArgs> ReadyChanged;
        Task Load(DeviceLoadInfo loadInfo);
        Task Unload(bool reset = false);
        Area Area { get; }
        /// <summary>
        /// Returns the base IFeature, so callers cast it to a specific interface such as
        /// IAgentFeature to reach its members.
        /// </summary>
        IFeature GetFeature(FeatureType type);
        DeviceLoadInfo LoadInfo { get; }
        Contact OwnerContactInt { get; }
        Contact OwnerContactExt { get; }
        event System.EventHandler<ContactChangedEventArgs> OwnerContactIntChanged;
        event System.EventHandler<ContactChangedEventArgs> OwnerContactExtChanged;
        DeviceType DeviceType { get; }
        bool IsReady { get; }
        event System.EventHandler<KeepAliveEventArgs> KeepAlive;
        Contact CreateContact(ContactInfo contactInfo);
    }
}
