/*
 * Event data carrying one text value to compose a call with.
 */
namespace IXRIRIX.Domain.EventArgs
{
    public class ComposeCallEventArgs: System.EventArgs
    {
        public string Text { get; }

        public ComposeCallEventArgs(string text)
        {
            Text = text;
        }
    }
}
