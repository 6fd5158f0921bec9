using System;
using System.Net.WebSockets;
using System.Threading.Tasks;

namespace IXRIRIX.Common.Networking
{
    public delegate void OnSocketIoMessageDelegate(string eventName, string data, byte[] binary);

    public interface ISocketIoClient : IDisposable
    {
        WebSocketState State { get; }
        OnSocketIoMessageDelegate OnMessage { get; set; }
        Task Connect();
        Task Disconnect();
        Task Emit(string e, params object[] payload);
    }
}
