/*
 * Supplies one tray icon image profile, the type the image service takes for hook state and
 * availability images.
 */
namespace IXRIRIX.Presentation.Misc
{
    public interface ITrayIconImageProfileProvider    
    {
        TrayIconImageProfile TrayIconImageProfile { get; }
    }
}
