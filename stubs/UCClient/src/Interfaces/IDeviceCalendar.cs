// Stand-in for UCClient's IDeviceCalendar (an add-in feature that 119 only detects).
namespace UCClient.Interfaces
{
    public interface IDeviceCalendar
    {
    }
}
