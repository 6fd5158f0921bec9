/*
 * Runs a receive loop on a client web socket until the token is cancelled. Each text message is
 * rebuilt from fixed-size chunks, and the decoded string is handed to a callback. The callback is
 * awaited before the next receive, so messages are handled one at a time, in arrival order.
 */
using System;
using System.IO;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using IXRIRIX.Common.Extensions;

namespace Device.UcOne.Extensions
{
    public static class ClientWebSocketExtensions
    {
        public static async Task ReadForeverAsync(this ClientWebSocket ws, 
            CancellationToken ct, Func<string, Task> onDataAsync, 
            int chunk = 8192, Encoding encoding = null) {

            encoding = encoding ?? Encoding.UTF8;
           
            var slice = new ArraySegment<byte>(new byte[chunk]);
            var end = ct.WhenCanceled();

            while(!ct.IsCancellationRequested){

                using (var ms = new MemoryStream()){
                    WebSocketReceiveResult current = null;
                    do{
                        var readTask = ws.ReceiveAsync(slice, ct);

                        //Because the following "WhenAny" does not throw OperationCanceledException
                        if (await Task.WhenAny(readTask, end) == end)
                            ct.ThrowIfCancellationRequested();

                        // The read won the race, so Result does not block. Its bytes must be
                        // copied out now, because the next receive reuses the same buffer.
                        current = readTask.Result;
                        
                        ms.Write(slice.Array, slice.Offset, current.Count);
                    } while(!current.EndOfMessage);

                    ms.Seek(0, SeekOrigin.Begin);

                    using (var reader = new StreamReader(ms, encoding)) {
                        await onDataAsync(reader.ReadToEnd());
                    }
                }
            }
        }
    }
}
