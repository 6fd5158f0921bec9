/*
 * Opens a TCP connection, optionally wrapped in TLS, with one timeout each for connecting and for
 * the handshake, returning the client and the stream to use.
 */
using System;
using System.IO;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;

namespace IXRIRIX.Common.Networking
{
    public class DefaultTcpClientFactory : ITcpClientFactory
    {
        public async Task<Tuple<TcpClient, Stream>> Connect(string host, int port, TimeSpan timeout, bool secure)
        {
            TcpClient tcp = null;
            try
            {
                tcp = new TcpClient();
                var task = Task.Delay(timeout);
                var connect = tcp.ConnectAsync(host, port);
                // WhenAny returns whichever task finishes first; if the delay wins, the attempt is
                // treated as timed out.
                if (task == await Task.WhenAny(connect, task))
                    throw new IOException("Failed to connect.");
                // Awaiting again surfaces any connection error, since WhenAny itself does not
                // throw when the connect task faults.
                await connect;
                if (secure)
                {
                    var ssl = new System.Net.Security.SslStream(tcp.GetStream(), false
                                                                , new RemoteCertificateValidationCallback(CertificateValidationCallback));

                    task = Task.Delay(timeout);
                    var auth = ssl.AuthenticateAsClientAsync(host);
                    if (task == await Task.WhenAny(auth, task))
                        throw new IOException("Failed to AuthenticateAsClientAsync.");
                    await auth;

                    return new Tuple<TcpClient, Stream>(tcp, ssl);
                }
                return new Tuple<TcpClient, Stream>(tcp, tcp.GetStream());
            }
            catch
            {
                // Any failure, timeouts included, closes the client before the exception is
                // rethrown.
                tcp?.Dispose();
                throw;
            }
        }
        /// <summary>
        /// Accepts the server certificate only when no policy errors were reported; derived classes
        /// may override this.
        /// </summary>
        protected virtual bool CertificateValidationCallback(object sender
                                                             , X509Certificate certificate, X509Chain chain, System.Net.Security.SslPolicyErrors sslpolicyerrors)
            => sslpolicyerrors == System.Net.Security.SslPolicyErrors.None;
    }
}
