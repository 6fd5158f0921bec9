/*
 * Holds the IColorService shared by the presentation layer, which is a DefaultColorService unless
 * code assigns another.
 */
namespace IXRIRIX.Presentation.Services
{
    public static class ColorService
    {

        public static IColorService Default { get; set; } = new DefaultColorService();

    }
}
