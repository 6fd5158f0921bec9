/*
 * Asynchronous arguments carrying the notes text, as raised by the NotesChanged event.
 */
namespace IXRIRIX.Presentation.EventArgs
{
    public class NotesAsyncEventArgs : AsyncEventArgs
    {
        public string Notes { get; }

        public NotesAsyncEventArgs(string notes)
        {
            Notes = notes;
        }
    }
}
