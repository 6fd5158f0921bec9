namespace Torderel.Sdd.Data.ClientPlugIn
{
    /// <summary>
    /// Globale Konstanten.
    /// </summary>
    public static class GlobalConstants
    {
        /// <summary>
        /// Name des client-unabhängigen Servers.
        /// </summary>
        public const string SddServerExeName = "Torderel.Sdd.DataServer.exe";

        /// <summary>
        /// Format der Kommandozeile, um die WaitHandle-Schnittstelle herzustellen.
        /// </summary>
        public const string SddServerCommandLineFormat = "-waithandle({0})";

        /// <summary>
        /// Registry-Schlüssel, unter dem die aktuelle SDD-Server-URL abgelegt wird.
        /// </summary>
        public const string SddServerUrlRegistryKey = "SddServerUrl";
    }
}
