// OpenAsync/CloseAsync for the net45 build of WebSocket4Net 0.15.1, which has only Open/Close and the Opened/Closed/Error events.
using System.Threading.Tasks;
using WebSocket4Net;

namespace IXRIRIX.Common.Networking.SocketIo
{
    internal static class WebSocket4NetExtensions
    {
        public static Task<bool> OpenAsync(this WebSocket socket)
        {
            var done = new TaskCompletionSource<bool>();
            socket.Opened += (sender, args) => done.TrySetResult(true);
            socket.Error += (sender, args) => done.TrySetException(args.Exception);
            socket.Closed += (sender, args) => done.TrySetResult(false);
            socket.Open();
            return done.Task;
        }

        public static Task<bool> CloseAsync(this WebSocket socket)
        {
            if (socket.State == WebSocketState.Closed || socket.State == WebSocketState.None)
            {
                return Task.FromResult(true);
            }

            var done = new TaskCompletionSource<bool>();
            socket.Closed += (sender, args) => done.TrySetResult(true);
            socket.Close();
            return done.Task;
        }
    }
}
