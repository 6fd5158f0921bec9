namespace IXRIRIX.Common.Windows.Misc.NonTranslatableControls
{
    // What a GetTranslatableInfoDelegate found out about one component.
    public class TranslatableInfo
    {
        public TranslatableState State { get; set; }
    }
}
