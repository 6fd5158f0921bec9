namespace Torderel.Sdd.Data.ClientPlugIn
{
    /// <summary>
    /// sdd data server process activation
    /// </summary>
    public static class ServerProcessActivation
    {
        /// <summary>
        /// Set sdd data server process activation implementation
        /// </summary>
        /// <param name="processActivation">process activation object called to activate the server process</param>
        public static void ServerProcessActivationImplementation(IServerProcessActivation processActivation)
        {
            // Stored in a static member of TransferService, so it applies to the whole process.
            // There is no null check here.
            TransferService.ServerProcessActivationImplementation = processActivation;
        }
    }
}
