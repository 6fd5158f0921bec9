namespace IXRIRIX.Common.CrmAddin
{
    /// <summary>
    /// Read-only text (Value); with IsSubHeading, Label is shown as a heading above it.
    /// </summary>
    public class Tip : BaseControl
    {
        public bool IsSubHeading { get; set; }

        public override bool NeedsLabel => false;
    }
}
