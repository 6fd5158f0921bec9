/*
 * Declares the TCP connection factory contract and a settable static default, initially
 * DefaultTcpClientFactory.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace IXRIRIX.Common.Networking
{
    public static class TcpClientFactory
    {    
        public static ITcpClientFactory Default { get; set; } = new DefaultTcpClientFactory();
    }
    /// <summary>
    /// Connect yields the client plus the stream for traffic, TLS-wrapped when secure is true.
    /// </summary>
    public interface ITcpClientFactory
    {
        /// <returns>
        /// task result = { TcpClient, Stream }
        /// </returns>
        Task<Tuple<TcpClient, Stream>> Connect(string host, int port, TimeSpan timeout, bool secure = false);
    }
}
