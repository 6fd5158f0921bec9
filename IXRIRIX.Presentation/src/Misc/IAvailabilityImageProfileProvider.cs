/*
 * Supplies one availability image profile, the type the image service takes for availability
 * images.
 */
namespace IXRIRIX.Presentation.Misc
{
    public interface IAvailabilityImageProfileProvider
    {
        AvailabilityImageProfile AvailabilityImageProfile { get; }
    }
}
