namespace IXRIRIX.Common.CrmAddin
{
    public class TextBox : BaseControl
    {
        public bool IsPassword { get; set; }
        // Shown but not editable by the user.
        public bool IsLocked { get; set; }
    }
}
