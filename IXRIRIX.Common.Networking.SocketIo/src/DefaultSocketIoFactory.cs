/*
 * Creates DefaultSocketIoClient instances that use the library's default WebSocket provider.
 */
using System;
using System.Net.WebSockets;
using SocketIOClient;

namespace IXRIRIX.Common.Networking.SocketIo
{
	public class DefaultSocketIoFactory : ISocketIoFactory
	{
		public ISocketIoClient CreateClient(Uri uri, SocketIoParams options)
		{
			return new DefaultSocketIoClient(uri, options);
		}
	}
}
