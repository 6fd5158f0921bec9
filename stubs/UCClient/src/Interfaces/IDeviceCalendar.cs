// Stand-in for UCClient's IDeviceCalendar (an add-in feature that CrmAddin.Legacy.Server only detects).
namespace UCClient.Interfaces
{
    public interface IDeviceCalendar
    {
    }
}
