/*
 * Reports which devices are available and loaded and whether each is ready; GetAvailableEndpoints
 * also returns, through an out flag, whether Teams is present.
 */
using System;
using IXRIRIX.Common.Device;
using IXRIRIX.Domain.Models;

namespace IXRIRIX.Domain.Managers
{
    public interface IDeviceHubManager
    {
        bool IsDeviceLoaded(string id);
        bool IsDeviceReady(string id);
        
        DeviceLoadInfo[] AvailableDevices { get; }
        DeviceModel[] LoadedDevices { get; }
        DialingEndpointModel[] GetAvailableEndpoints(out bool hasTeams);
        
        DeviceModel[] AllLoadedDevices { get; }
        DeviceModel[] AllLoadedTelephonyDevices { get; }

        event EventHandler DevicesLoaded;
    }
}
