using System.Collections.Generic;
using System.Linq;
using Addin.Bluetooth.Engine.Windows.Device.HFP.Common;

namespace Addin.Bluetooth.Engine.Windows.Device.HFP.Commands
{
    // AT+CLCC: the phone's current calls, one "+CLCC: <idx>,<dir>,<stat>,<mode>,<mpty>[,<number>,<type>[,<alpha>]]" line each.
    public class ClccCommand
    {
        public const string Command = "AT+CLCC";

        public ClccCommand(IEnumerable<string> reply)
        {
            Entries = reply.Where(l => l.StartsWith("+CLCC:")).Select(Entry.Parse).ToList();
        }

        public List<Entry> Entries { get; }

        public override string ToString() => string.Join("; ", Entries);

        public class Entry
        {
            public int Index { get; private set; }

            public bool IsOutgoing { get; private set; }

            public CallStatus Status { get; private set; }

            public string Number { get; private set; }

            public string Name { get; private set; }

            public static Entry Parse(string line)
            {
                var f = line.Substring(6).Split(',').Select(s => s.Trim()).ToArray();
                return new Entry
                {
                    Index = int.Parse(f[0]),
                    IsOutgoing = f[1] == "0",
                    Status = (CallStatus)int.Parse(f[2]),
                    Number = f.Length > 5 ? f[5].Trim('"') : "",
                    Name = f.Length > 7 ? f[7] : null
                };
            }

            public override string ToString() => $"{Index} {(IsOutgoing ? "out" : "in")} {Status} {Number}";
        }
    }
}
