// Stand-in for the Heijden DNS library's answer and record types (only the fields callers read).
using System.Net;

namespace Heijden.DNS
{
    public enum QType
    {
        A = 1,
        SRV = 33
    }

    public enum QClass
    {
        IN = 1
    }

    public class RecordA
    {
        public IPAddress Address { get; set; }
    }

    public class RecordSRV
    {
        public ushort PRIORITY { get; set; }
        public ushort WEIGHT { get; set; }
        public ushort PORT { get; set; }
        public string TARGET { get; set; }
    }

    public class Response
    {
        public string Error { get; set; } = "";
        public RecordA[] RecordsA { get; set; } = new RecordA[0];
        public RecordSRV[] RecordsSRV { get; set; } = new RecordSRV[0];
    }
}
