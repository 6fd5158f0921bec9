namespace Torderel.Sdd.TransportInterfaces.DataServer
{
    /// <summary>
    /// Enthält Konstanten für bekannte Requests auf dem Server.
    /// </summary>
    public static class RequestConstant
    {
        /// <summary>
        /// Konstante für den Ping-Request.
        /// </summary>
        public const string Ping = "Ping";

        /// <summary>
        /// Konstante für die Antwort des Ping-Requests auf dem Server.
        /// </summary>
        public const string PingResponse = "PingResponse";

        /// <summary>
        /// Konstante für den ByeBye-Request.
        /// </summary>
        public const string ByeBye = "ByeBye";

        /// <summary>
        /// Konstante für die Antwort des ByeBye-Requests auf dem Server.
        /// </summary>
        public const string ByeByeResponse = "ByeByeResponse";
    }
}
