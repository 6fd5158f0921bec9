namespace IXRIRIX.Presentation.Windows.Controls
{
    // A BaseControl whose back color can follow its parent's (BackColorSwitch).
    public class BaseControlEx : BaseControl
    {
        private bool _backColorSwitch = true;

        public bool BackColorSwitch
        {
            get => _backColorSwitch;
            set
            {
                _backColorSwitch = value;
                if (value && Parent != null)
                    BackColor = Parent.BackColor;
            }
        }

        protected override void OnParentBackColorChanged(System.EventArgs e)
        {
            base.OnParentBackColorChanged(e);
            if (BackColorSwitch && Parent != null)
                BackColor = Parent.BackColor;
        }
    }
}
