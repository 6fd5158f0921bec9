/*
 * Exception that pairs an error message with a DbPacket, letting catch blocks inspect the packet.
 */
using System;

using IXRIRIX.Common.Misc;

namespace Device.UcServer.Client.Exception
{
    /// <summary>
    ///     Основной Usercode
    /// </summary>
    public class UcException : System.Exception
    {
        #region Construct and Destruct

        public UcException(string message, DbPacket packet) : base(message)
        {
            // Stored as given; null is not rejected.
            Packet = packet;
        }

        #endregion

        #region Public Members

        public DbPacket Packet { get; }

        #endregion
    }
}
