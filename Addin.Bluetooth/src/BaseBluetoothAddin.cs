/*
 * Turns a JSON configuration string into at most one Bluetooth device registered with the add-in
 * host. Load parses the settings, tears down any current device, and, when enabled, has the engine
 * create a device, loads it as a serial-port device and adds it to the host. Unload only tears
 * down, and the _device field carries the device between calls.
 */
using System;
using System.Threading.Tasks;
using IXRIRIX.AddinHost;
using IXRIRIX.Common;
using IXRIRIX.Common.Addin;
using IXRIRIX.Common.Analytics;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;

namespace Addin.Bluetooth
{
    public abstract class BaseBluetoothAddin : AddinBase
    {
        public const string AddinDescription = "Bluetooth";
        public IBluetoothEngine Engine { get; }

        private readonly IAddinHost _addinHost;

        /// <summary>
        /// Device currently registered with the host, or null when none is loaded.
        /// </summary>
        private IDevice _device;

        protected BaseBluetoothAddin(IAddinHost addinHost, IBluetoothEngine engine)
            : base("BluetoothAddin", "Bluetooth")
        {
            _addinHost = addinHost;
            Engine = engine;
        }

        public override async Task Load(string cfg)
        {
            // An empty configuration leaves any already loaded device in place.
            if (cfg.IsNullOrEmpty())
            {
                return;
            }

            var c = Configuration.Load(cfg);

            // Unloading runs before the Enabled check, so a disabled configuration also removes a
            // previously loaded device.
            await UnloadDevice();

            if (!c.Enabled) return;

            Analyst.Current.TrackEvent("Addin.Bluetooth");

            _device = Engine.CreateDevice(c.DeviceName);
            await _device.Load(new DeviceLoadInfo
            {
                Id = "Bluetooth: " + c.DeviceName,
                DeviceType = DeviceType.Bluetooth,
                DeviceClass = DeviceClass.SerialPort
            });

            _addinHost.AddDevice(_device);
        }

        public override Task Unload()
        {
            return UnloadDevice();
        }

        private async Task UnloadDevice()
        {
            if (_device == null)
            {
                return;
            }

            // The device leaves the host before it is unloaded, and an unload failure is logged
            // instead of thrown.
            _addinHost.RemoveDevice(_device);
            try
            {
                await _device.Unload(false);
            }
            catch (Exception ex)
            {
                Logger.Exception(ex);
            }
            finally
            {
                // Cleared even on failure, so a later Load or Unload never retries this device.
                _device = null;
            }
        }
    }
}
