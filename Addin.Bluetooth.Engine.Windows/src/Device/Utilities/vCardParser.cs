using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Addin.Bluetooth.Engine.Windows.Device.Utilities
{
    // Splits vCard text into cards and reads each card's formatted name and phone numbers.
    public class vCardParser
    {
        private readonly string _text;

        public vCardParser(string text)
        {
            _text = text ?? "";
        }

        // Each card's text with the card read from it (null when it has no END line).
        public IEnumerable<Tuple<string, VCard>> GetVCards() =>
            Regex.Split(_text, "(?=BEGIN:VCARD)").Where(t => t.Trim().Length > 0).Select(t => Tuple.Create(t, Parse(t)));

        private static VCard Parse(string text)
        {
            var lines = text.Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
            if (!lines.Any(l => l.StartsWith("END:VCARD")))
                return null;
            string Value(string l) => l.Substring(l.IndexOf(':') + 1).Trim();
            return new VCard
            {
                FormattedName = lines.Where(l => l.StartsWith("FN")).Select(Value).FirstOrDefault(),
                Phones = lines.Where(l => l.StartsWith("TEL")).Select(l => new VCard.Phone { FullNumber = Value(l) }).ToList()
            };
        }

        public class VCard
        {
            public string FormattedName { get; set; }

            public List<Phone> Phones { get; set; }

            public class Phone
            {
                public string FullNumber { get; set; }
            }
        }
    }
}
