/*
 * Holds the shared image service: a CachedImageService wrapping a DefaultImageService built with a
 * null QR generator.
 */
namespace IXRIRIX.Presentation.Services
{
    public static class ImageService
    {
        public static IImageService Default { get; set; } = new CachedImageService(new DefaultImageService(null));
    }
}
