using IXRIRIX.Common.Graphics.Primitives;


namespace IXRIRIX.Presentation.Misc
{
    public class TrayIconImageProfile
    {
        public UcSizeF Size { get; set; }
    }
}
