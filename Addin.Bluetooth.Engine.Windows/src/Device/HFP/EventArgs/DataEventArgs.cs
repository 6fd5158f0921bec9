using System.Text;

namespace Addin.Bluetooth.Engine.Windows.Device.HFP.EventArgs
{
    // Bytes that went over the hands-free link.
    public class DataEventArgs : System.EventArgs
    {
        public DataEventArgs(byte[] buffer, Encoding encoding)
        {
            Buffer = buffer;
            Encoding = encoding;
        }

        public byte[] Buffer { get; }

        public Encoding Encoding { get; }
    }
}
