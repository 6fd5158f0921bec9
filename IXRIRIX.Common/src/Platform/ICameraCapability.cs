using System.Threading.Tasks;
using IXRIRIX.Common.Graphics;

namespace IXRIRIX.Common.Platform
{
    public interface ICameraCapability : ICapability
    {
        // Null when the user cancels.
        Task<RawImage> TakePhoto();
    }
}
