
namespace IXRIRIX.Common.Device.Features {
    /// <summary>
    /// A IDeviceFeature is a set of functionality that a device must offer.
    /// A device may have multiple features.
    /// </summary>
    public interface IFeature {
        IDevice Device { get; }
    }
    /// <summary>
    /// Generic form narrows Device to the concrete device type while keeping the base interface.
    /// </summary>
    public interface IFeature<T> : IFeature where T : IDevice {
        T Device { get; }
    }
}
