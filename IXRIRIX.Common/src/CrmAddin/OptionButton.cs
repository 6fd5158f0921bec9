namespace IXRIRIX.Common.CrmAddin
{
    /// <summary>
    /// A check box or radio button. Its subordinate controls are enabled only while it is selected.
    /// </summary>
    public class OptionButton : BaseControl
    {
        public enum OptionButtonType
        {
            CheckBox,
            Radio
        }

        private bool _selected;
        private BaseControl[] _subordinateControls;

        public OptionButtonType Type { get; set; }

        public override bool NeedsLabel => false;

        public bool Selected
        {
            get => _selected;
            set
            {
                if (SetField(ref _selected, value))
                    UpdateSubordinates();
            }
        }

        public BaseControl[] SubordinateControls
        {
            get => _subordinateControls;
            set
            {
                _subordinateControls = value;
                UpdateSubordinates();
            }
        }

        private void UpdateSubordinates()
        {
            foreach (var c in _subordinateControls ?? new BaseControl[0])
                c.Enabled = _selected;
        }
    }
}
