/*
 * Supplies one thumbnail image profile, the type the image service's plain thumbnail method takes.
 */
namespace IXRIRIX.Presentation.Misc
{
    public interface IThumbnailImageProfileProvider    
    {
        ThumbnailImageProfile ThumbnailImageProfile { get; }
    }
}
