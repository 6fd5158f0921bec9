// Turns a client's ReceiveAsync reads into the text/bytes observables that SocketIOClient 3.0.6 subscribes to.
using System;
using System.IO;
using System.Reactive.Subjects;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using SocketIOClient.Transport;

namespace IXRIRIX.Common.Networking.SocketIo
{
    internal class ReceiveObservables : IDisposable
    {
        private readonly CancellationTokenSource _cts = new CancellationTokenSource();

        public Subject<string> Text { get; } = new Subject<string>();
        public Subject<byte[]> Bytes { get; } = new Subject<byte[]>();

        public void Start(Func<int, CancellationToken, Task<WebSocketReceiveResult>> receive)
        {
            Task.Run(async () =>
            {
                var message = new MemoryStream();
                try
                {
                    while (!_cts.IsCancellationRequested)
                    {
                        var r = await receive(8192, _cts.Token).ConfigureAwait(false);
                        if (r.MessageType != TransportMessageType.Text && r.MessageType != TransportMessageType.Binary)
                        {
                            break;
                        }

                        message.Write(r.Buffer, 0, r.Count);
                        if (!r.EndOfMessage)
                        {
                            continue;
                        }

                        if (r.MessageType == TransportMessageType.Text)
                        {
                            Text.OnNext(Encoding.UTF8.GetString(message.ToArray()));
                        }
                        else
                        {
                            Bytes.OnNext(message.ToArray());
                        }
                        message.SetLength(0);
                    }
                }
                catch (Exception)
                {
                    // The socket was closed or disposed: reading ends.
                }
            });
        }

        public void Dispose()
        {
            _cts.Cancel();
        }
    }
}
