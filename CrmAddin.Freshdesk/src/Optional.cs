namespace CrmAddin.Freshdesk
{
    // A value that may be given; passed as the activity's context when there is one.
    internal readonly struct Optional<T>
    {
        public Optional(T value)
        {
            Value = value;
        }

        public T Value { get; }
    }
}
