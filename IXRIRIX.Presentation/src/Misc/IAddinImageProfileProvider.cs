/*
 * Supplies one add-in image profile, the type the image service's add-in image method takes.
 */
namespace IXRIRIX.Presentation.Misc
{
    public interface IAddinImageProfileProvider    
    {
        AddinImageProfile AddinImageProfile { get; }
    }
}
