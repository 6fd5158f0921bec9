/*
 * Asynchronous arguments carrying the code supplied to unlock an add-in.
 */
namespace IXRIRIX.Presentation.EventArgs
{
    public class UnlockAddinAsyncEventArgs : AsyncEventArgs
    {
        public string UnlockCode { get; }

        public UnlockAddinAsyncEventArgs(string unlockCode)
        {
            UnlockCode = unlockCode;
        }
    }
}
