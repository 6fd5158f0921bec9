/*
 * Event data naming an addin by ID, whose async completion reports a bool result.
 */
namespace IXRIRIX.Presentation.EventArgs
{
    public class AddNewAddinAsyncEventArgs : AsyncEventArgsWithResult<bool>
    {
        public AddNewAddinAsyncEventArgs(string addinId)
        {
            AddinId = addinId;
        }

        public string AddinId { get; }
    }
}
