using System;
using System.Diagnostics;

namespace Torderel.Sdd.Data.ClientPlugIn
{
    /// <summary>
    /// Definiert die Art und Weise, wie der Server im Client-Prozess verfügbar gemacht wird,
    /// also die Aktivierung des integrierten Servers.
    /// </summary>
    public interface IServerProcessActivation
    {
        /// <summary>
        /// Erzeugt die Konfiguration für den Start des Prozesses des integrierten Servers.
        /// </summary>
        /// <returns>Die Konfiguration des Serverprozesses-Starts.</returns>
        ProcessStartInfo CreateDataServerProcessStartInfo();

        /// <summary>
        /// Liefert einen String, wenn der Server in der aktuellen Konfiguration bereits läuft.
        /// </summary>
        /// <returns>URL auf den Server, ansonsten Null.</returns>
        string TryGetServerUrl();
    }
}
