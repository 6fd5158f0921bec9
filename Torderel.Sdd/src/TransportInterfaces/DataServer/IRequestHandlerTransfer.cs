namespace Torderel.Sdd.TransportInterfaces.DataServer
{
    /// <summary>
    /// Verbindung zum IRequestHandler des Servers.
    /// </summary>
    public interface IRequestHandlerTransfer
    {
        /// <summary>
        /// Führt einen Methodenaufruf auf dem Server aus.
        /// </summary>
        /// <param name="binaryRequest">Serialisierter Request mit Methodenaufruf.</param>
        /// <returns>Ergebnis bzw. Fehler aus dem Server-Methodenaufruf.</returns>
        byte[] Execute(byte[] binaryRequest);
    }
}
