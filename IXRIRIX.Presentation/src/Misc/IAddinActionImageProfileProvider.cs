/*
 * Supplies four add-in action image profiles: add-in and custom button, each in a normal and a
 * selected variant.
 */
namespace IXRIRIX.Presentation.Misc
{
    public interface IAddinActionImageProfileProvider
    {
        AddinActionImageProfile AddinImageProfile { get; }
        AddinActionImageProfile SelectedAddinImageProfile { get; }
        AddinActionImageProfile CustomButtonImageProfile { get; }
        AddinActionImageProfile SelectedCustomButtonImageProfile { get; }
    }
}
