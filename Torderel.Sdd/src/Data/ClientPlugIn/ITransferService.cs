using Torderel.Sdd.TransportInterfaces.DataServer;

namespace Torderel.Sdd.Data.ClientPlugIn
{
    /// <summary>
    /// Definiert einen Transfer-Dienst, der es ermöglicht, byte[]-Arrays zwischen Client- und Server-Instanzen auszutauschen.
    /// </summary>
    public interface ITransferService
    {
        /// <summary>
        /// Liefert den globalen Request-Handler-Transfer.
        /// </summary>
        IRequestHandlerTransfer RequestHandlerTransfer
        {
            // Every client and server exchange goes through this one transfer, so implementations
            // should return the same instance on each call rather than a new connection.
            get;
        }

        /// <summary>
        /// Startet den Server sofern verwendet neu.
        /// </summary>
        void RestartServer();
    }
}
