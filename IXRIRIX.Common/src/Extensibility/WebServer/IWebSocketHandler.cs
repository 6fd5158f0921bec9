/*
 * Declares a WebSocket handler that receives connect and message requests and pushes responses out
 * through its Send event.
 */
using System;
using System.Threading.Tasks;

namespace IXRIRIX.Common.Extensibility.WebServer {
    public interface IWebSocketHandler {
        Task HandleClientConnected(PreparedWsRequest preparedWsRequest);
        event EventHandler<PreparedWsResponse> Send;
        Task HandleMessage(PreparedWsRequest preparedWsRequest);
    }
}
