namespace IXRIRIX.Common.CrmAddin
{
    public class Progress : BaseControl
    {
        private int _value;
        private int _min;
        private int _max = 100;
        private bool _indeterminate;

        public new int Value { get => _value; set => SetField(ref _value, value); }
        public int Min { get => _min; set => SetField(ref _min, value); }
        public int Max { get => _max; set => SetField(ref _max, value); }
        public bool Indeterminate { get => _indeterminate; set => SetField(ref _indeterminate, value); }
    }
}
