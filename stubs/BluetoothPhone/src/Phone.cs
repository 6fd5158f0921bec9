// Stand-in for a mobile phone paired over Bluetooth: its hands-free audio gateway answers AT commands (one command line
// in, its reply lines out) over a list of calls, and its phone book gives the owner's card. Every command it was told is
// kept in Told.
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace BluetoothPhone
{
    public class Phone
    {
        public readonly ConcurrentQueue<string> Told = new ConcurrentQueue<string>();
        private readonly List<Call> _calls = new List<Call>();

        public Phone(string name, string ownerVCard)
        {
            Name = name;
            OwnerVCard = ownerVCard;
        }

        public string Name { get; }

        public string OwnerVCard { get; }

        // A call as the phone lists it (+CLCC): status 0 active, 1 held, 2 dialing, 3 alerting, 4 incoming, 5 waiting.
        public class Call
        {
            public int Index;
            public bool Outgoing;
            public int Status;
            public string Number;
        }

        public Call[] Calls
        {
            get { lock (_calls) return _calls.ToArray(); }
        }

        // Someone calls this phone.
        public void Ring(string number)
        {
            lock (_calls)
                _calls.Add(new Call { Index = NextIndex(), Status = _calls.Any() ? 5 : 4, Number = number });
        }

        public string[] Command(string line)
        {
            Told.Enqueue(line);
            lock (_calls)
            {
                if (line.StartsWith("ATD") && line.EndsWith(";"))
                {
                    _calls.ForEach(c => c.Status = c.Status == 0 ? 1 : c.Status);
                    _calls.Add(new Call { Index = NextIndex(), Outgoing = true, Status = 3, Number = line.Substring(3, line.Length - 4) });
                    return new[] { "OK" };
                }
                switch (line)
                {
                    case "AT+BRSF=0":
                        return new[] { "+BRSF: 0", "OK" };
                    case "AT+CMER=3,0,0,1":
                        return new[] { "OK" };
                    case "AT+CLCC":
                        return _calls.Select(c => $"+CLCC: {c.Index},{(c.Outgoing ? 0 : 1)},{c.Status},0,0,\"{c.Number}\",129").Concat(new[] { "OK" }).ToArray();
                    case "ATA":
                        _calls.Where(c => c.Status == 4).ToList().ForEach(c => c.Status = 0);
                        return new[] { "OK" };
                    case "AT+CHUP":
                        _calls.RemoveAll(c => c.Status != 1);
                        return new[] { "OK" };
                    case "AT+CHLD=2":
                        _calls.ForEach(c => c.Status = c.Status == 0 ? 1 : c.Status == 1 || c.Status == 5 ? 0 : c.Status);
                        return new[] { "OK" };
                }
                return line.StartsWith("AT+VTS=") ? new[] { "OK" } : new[] { "ERROR" };
            }
        }

        private int NextIndex() => _calls.Select(c => c.Index).DefaultIfEmpty(0).Max() + 1;
    }
}
