/*
 * Copies the owner name and the internal and external numbers from DeviceLoadInfo.
 * DemoDevice.InnerLoad then replaces a null number with a default.
 */
using IXRIRIX.Common.Device;

namespace Device.Demo
{
    public class DemoStartupInfo

    {
        public void LoadFrom(DeviceLoadInfo dp)
        {
            OwnerName = dp.OwnerName;
            OwnerExternalTel = dp.ExternalTel;
            OwnerInternalTel = dp.InternalTel;
        }

        public string OwnerExternalTel { get; set; }
        public string OwnerInternalTel { get; set; }
        public string OwnerName { get; set; }
    }
}
