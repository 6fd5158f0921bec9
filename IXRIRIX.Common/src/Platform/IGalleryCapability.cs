using System.Threading.Tasks;
using IXRIRIX.Common.Graphics;

namespace IXRIRIX.Common.Platform
{
    public interface IGalleryCapability : ICapability
    {
        // Null when the user cancels.
        Task<RawImage> ChoosePhoto();
    }
}
