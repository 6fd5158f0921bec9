namespace IXRIRIX.Common.Misc
{
    // A value with a label such as "work" or "mobile".
    public class LabeledObject<T>
    {
        public LabeledObject(string label, T value)
        {
            Label = label;
            Value = value;
        }

        public string Label { get; }
        public T Value { get; }
    }
}
