/*
 * Carries a byte buffer together with an encoding for reading it, which is UTF-8 unless a caller
 * sets another.
 */
using System;
using System.Text;

namespace Device.Xsi.Client.EventArgs
{
  public class CtiDataEventArgs
    {

        public CtiDataEventArgs(byte[] buffer)
        {
            Buffer = buffer;
        }
        public Encoding Encoding { get; set; } = Encoding.UTF8;

        public byte[] Buffer { get; }
    }
}
