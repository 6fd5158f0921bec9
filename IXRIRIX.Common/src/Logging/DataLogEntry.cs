/*
 * Records one tagged chunk of raw bytes with its direction and encoding, stamped with local time
 * when the entry is created.
 */
using System;
using System.Text;

namespace IXRIRIX.Common.Logging
{
    public class DataLogEntry
    {
        public DataLogEntry()
        {

        }

        public string Tag { get; set; }
        public DataDirection Direction { get; set; }
        public byte[] Buffer { get; set; }
        public Encoding Encoding { get; set; }
        public DateTime DateTime { get; set; } = DateTime.Now;
    }
}
