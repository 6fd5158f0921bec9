using System.Threading.Tasks;

namespace IXRIRIX.Common.Platform
{
    public interface IPlatformInfoCapability : ICapability
    {
        Task<string> GetMyPhoneNumber();

        ScreenInfo GetScreenInfo();
    }
}
