/*
 * Asynchronous login arguments. IsAuto defaults to false, and the nested Result class is empty.
 */
namespace IXRIRIX.Presentation.EventArgs
{
    public class LoginAsyncEventArgs : AsyncEventArgs
    {
        public bool IsAuto { get; set; }

        public class Result
        {
        }
    }
}
