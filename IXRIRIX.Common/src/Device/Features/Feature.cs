/*
 * Binds a feature to its device and forwards the device's ready changes to an overridable handler;
 * the generic form exposes the device as its concrete type.
 */
using IXRIRIX.Common.EventArgs;

namespace IXRIRIX.Common.Device.Features
{
    public abstract class Feature<T> : Feature, IFeature<T>
        where T : IDevice
    {
        protected Feature(T device) : base(device)
        {
        }

        /// <summary>
        /// The cast holds because the only constructor takes a T.
        /// </summary>
        public new T Device => (T) base.Device;
    }

    public abstract class Feature : IFeature
    {
        protected Feature(IDevice device)
        {
            this.Device = device;
            device.ReadyChanged += OnDeviceReadyChanged;
        }

        protected virtual void OnDeviceReadyChanged(object sender, ReadyChangedEventArgs e)
        {
        }

        public IDevice Device { get; }
    }
}
