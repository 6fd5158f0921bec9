/*
 * Asynchronous download arguments. The token defaults to CancellationToken.None, so cancellation
 * is opt-in.
 */
namespace IXRIRIX.Presentation.EventArgs
{
    using System.Threading;

    public class DownloadAsyncEventArgs : AsyncEventArgs
    {
        public CancellationToken CancellationToken { get; set; } = CancellationToken.None;
    }
}
