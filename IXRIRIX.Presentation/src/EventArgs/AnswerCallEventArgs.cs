/*
 * Event data carrying the index of the call to answer, set once at construction.
 */
namespace IXRIRIX.Presentation.EventArgs
{
    public class AnswerCallEventArgs : System.EventArgs
    {
        public AnswerCallEventArgs(int callIndex)
        {
            CallIndex = callIndex;
        }

        public int CallIndex { get; }
    }
}
