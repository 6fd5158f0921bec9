// Stand-in for UCClient's IDeviceMessaging (an add-in feature that CrmAddin.Legacy.Server only detects).
namespace UCClient.Interfaces
{
    public interface IDeviceMessaging
    {
    }
}
