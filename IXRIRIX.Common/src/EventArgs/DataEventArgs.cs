/*
 * Records bytes or text tagged with a direction and stamped with the local time of creation; the
 * byte constructor also stores the Encoding and leaves BufferAsString null, while the string
 * constructor leaves Buffer and Encoding null.
 */
using System;
using System.Text;

namespace IXRIRIX.Common.EventArgs
{
    public class DataEventArgs
    {
        public DataEventArgs(DataDirection dir, byte[] buffer, Encoding e)
        {
            Direction = dir;
            Buffer = buffer;
            Encoding = e;
        }

        public DataEventArgs(DataDirection dir, string str)
        {
            Direction = dir;
            BufferAsString = str;
        }

        public DataDirection Direction { get; set; }

        public byte[] Buffer { get; set; }

        public string BufferAsString { get; set; }

        public Encoding Encoding { get; set; }

        public DateTime DateTime { get; set; } = DateTime.Now;
    }
}
