/*
 * Carries only the size at which availability images are drawn.
 */
using IXRIRIX.Common.Graphics.Primitives;


namespace IXRIRIX.Presentation.Misc
{
    public class AvailabilityImageProfile
    {
        public UcSizeF Size { get; set; }
    }
}
