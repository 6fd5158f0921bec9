/*
 * Wraps a raw byte buffer as event data for subscribers.
 */
using System;
using System.Text;

namespace Device.UcServer.Client.EventArgs
{
    public class UcDataEventArgs : System.EventArgs
    {
        public UcDataEventArgs(byte[] buffer)
        {
            Buffer = buffer;
        }

        public byte[] Buffer { get; }

        /// <summary>
        /// Always UTF-8, since nothing else sets it; handlers decode Buffer with it.
        /// </summary>
        public Encoding Encoding { get; } = System.Text.Encoding.UTF8;
    }
}
