// Stand-in for UCClient's IDeviceTelephony (an add-in feature that 119 only detects).
namespace UCClient.Interfaces
{
    public interface IDeviceTelephony
    {
    }
}
