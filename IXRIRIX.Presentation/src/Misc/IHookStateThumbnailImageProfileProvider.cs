/*
 * Supplies one hook state thumbnail profile, the type the image service takes when building hook
 * state thumbnails.
 */
namespace IXRIRIX.Presentation.Misc
{
    public interface IHookStateThumbnailImageProfileProvider    
    {
        HookStateThumbnailImageProfile ThumbnailWithHookStateProfile { get; }
    }
}
