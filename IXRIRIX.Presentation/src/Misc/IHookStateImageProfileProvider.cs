/*
 * Supplies one hook state image profile, the type the image service takes for hook state images in
 * presence.
 */
namespace IXRIRIX.Presentation.Misc
{
    public interface IHookStateImageProfileProvider    
    {
        HookStateImageProfile HookStateImageProfile { get; }
    }
}
