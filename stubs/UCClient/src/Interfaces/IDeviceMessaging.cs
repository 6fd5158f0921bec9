// Stand-in for UCClient's IDeviceMessaging (an add-in feature that 119 only detects).
namespace UCClient.Interfaces
{
    public interface IDeviceMessaging
    {
    }
}
