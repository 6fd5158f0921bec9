// Stand-in for UCClient's IDeviceTelephony (an add-in feature that CrmAddin.Legacy.Server only detects).
namespace UCClient.Interfaces
{
    public interface IDeviceTelephony
    {
    }
}
