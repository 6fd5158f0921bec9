/*
 * Asynchronous arguments carrying one preference as a name and a string value, both stored
 * unchecked.
 */
namespace IXRIRIX.Presentation.EventArgs
{
    public class PreferenceEventArgs : AsyncEventArgs
    {
        public string Name { get; }

        public string Value { get; }

        public PreferenceEventArgs(string name, string value)
        {
            Name = name;
            Value = value;
        }
    }
}
