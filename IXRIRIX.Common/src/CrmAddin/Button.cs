using System;
using IXRIRIX.Common.Graphics;

namespace IXRIRIX.Common.CrmAddin
{
    /// <summary>
    /// Label is the button's text; the host calls OnClick when the user presses it.
    /// </summary>
    public class Button : BaseControl
    {
        public ImageSet Image { get; set; }
        public bool IsWide { get; set; }

        public override bool NeedsLabel => false;

        public event EventHandler Clicked;

        public void OnClick() => Clicked?.Invoke(this, System.EventArgs.Empty);
    }
}
