// Stand-in for an old "UCClient" CRM add-in: a small contact list that it searches by name or telephone number,
// returns one by id and pages through for the cache.
using System.Drawing;
using System.Linq;
using UCClient;
using UCClient.Interfaces;

namespace Addins.Sample
{
    public class SampleContacts : IDeviceContacts
    {
        private static readonly string[][] Contacts =
        {
            new[] { "1", "Ada Lovelace", "Analytical Ltd", "+442071234567" },
            new[] { "2", "Alan Turing", "Bletchley Park", "+441908640404" },
            new[] { "3", "Grace Hopper", "Navy Labs", "+12025550143" }
        };

        private int _cursor = -1;
        private bool _loaded;

        public object GetProperty(string property) => property.ToUpperInvariant() == "NAME" ? "Sample contacts" : null;

        public void SetProperty(string property, object value)
        {
        }

        public Image GetPicture(string picture) => GetPicture(picture, "");

        public Image GetPicture(string picture, string state) => picture.StartsWith("ICON") ? new Bitmap(16, 16) : null;

        public dbResult Initialize(dbPacket config) => new dbResult("SUCCESS");

        public dbResult Load()
        {
            _loaded = true;
            return new dbResult("SUCCESS");
        }

        public dbResult Unload()
        {
            _loaded = false;
            return new dbResult("SUCCESS");
        }

        public dbPacket GetActions(dbPacket record, string type)
        {
            var actions = new dbPacket("Actions");
            actions.Append(new dbPacket("Action0", "Action=ShowContact;Text=Show contact"));
            return actions;
        }

        public dbResult DoAction(string action, string recordId, dbPacket vars) => new dbResult(Contacts.Any(c => c[0] == recordId) ? "SUCCESS" : "FAILURE");

        public dbResult Search(string type, dbFilter filter)
        {
            if (!_loaded)
                return new dbResult("FAILURE", "NOTLOADED", "Not loaded");
            var who = filter["Who"].ToUpperInvariant();
            var tel = filter["Telephone"];
            var found = Contacts.Where(c => (who.Length > 0 && c[1].ToUpperInvariant().Contains(who)) || (tel.Length > 0 && c[3].EndsWith(tel.TrimStart('0', '+'))));
            var entities = new dbPacket("Entities");
            foreach (var c in found)
                entities.Append(Contact(c));
            return entities.SubPackets.Any() ? new dbResult("SUCCESS", entities) : new dbResult("FAILURE", "NODATA", "No results");
        }

        public dbResult GetContactData(string type, string id)
        {
            var c = Contacts.FirstOrDefault(x => x[0] == id);
            if (c == null)
                return new dbResult("FAILURE", "NOTFOUND", "No contact " + id);
            var result = new dbResult("SUCCESS");
            foreach (var field in Contact(c).SubPackets)
                result.Append(field);
            return result;
        }

        public dbResult CacheStart(string type)
        {
            _cursor = 0;
            return new dbResult("SUCCESS");
        }

        public dbResult CacheRecord()
        {
            if (_cursor < 0 || _cursor >= Contacts.Length)
            {
                // The last record has been read: Eof 1 ends the cache.
                var end = new dbResult("SUCCESS");
                end.set_Value("Eof", null, "1");
                return end;
            }
            var result = new dbResult("SUCCESS");
            foreach (var field in Contact(Contacts[_cursor++]).SubPackets)
                result.Append(field);
            return result;
        }

        public dbResult CacheStop()
        {
            _cursor = -1;
            return new dbResult("SUCCESS");
        }

        private static dbPacket Contact(string[] c)
        {
            var contact = new dbPacket("Contact", $"Id={c[0]};ContactName={c[1]};CompanyName={c[2]}");
            contact.Append(new dbPacket("Telephone", "Business=" + c[3]));
            return contact;
        }
    }
}
