using System;
using System.Collections.Generic;
using IXRIRIX.Common.EventArgs;

namespace IXRIRIX.Common.Platform
{
    public interface IAudioCapability : ICapability
    {
        event EventHandler<AudioConfigurationChangedEventArgs> ConfigurationChanged;

        // A null kind lists input and output devices alike.
        IEnumerable<IAudioDevice> EnumerateDevices(ActiveState state = ActiveState.Active, AudioDeviceKind? kind = null);

        RawSound GetStandardSound(Sounds sound);
    }
}
