/*
 * Provides the configuration blob and an event raised when configuration updates.
 */
using IXRIRIX.Common.Core;
using IXRIRIX.Domain.Managers;

namespace IXRIRIX.Domain.Managers
{
    public interface IConfigManager
    {
        ConfigurationBlob GetConfigurationBlob();

        event System.EventHandler ConfigUpdated;
    }
}
