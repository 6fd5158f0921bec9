// Stand-in for Microsoft Outlook (Classic), the host program, and its object model (Microsoft.Office.Interop.Outlook):
// the MAPI profiles of this machine and the mailbox they open (stores, folders, contacts, mails and appointments as
// property bags, plus the global address list read as a MAPI table by property tag), seeded once per process from
// outlook.json beside this assembly (stubs/data/outlook.json). Items added through it stay for the life of the process.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Newtonsoft.Json;

namespace Microsoft.Office.Interop.Outlook
{
    public enum OlDefaultFolders { olFolderDeletedItems = 3, olFolderOutbox = 4, olFolderSentMail = 5, olFolderInbox = 6, olFolderCalendar = 9, olFolderContacts = 10 }

    public enum OlRecurrenceState { olApptNotRecurring = 0, olApptMaster = 1, olApptOccurrence = 2, olApptException = 3 }

    public interface _AddressEntry
    {
        void Details();
    }

    // The mailbox as outlook.json holds it.
    public class Mailbox
    {
        internal const int MAPI_E_NOT_FOUND = unchecked((int)0x8004010F);
        private static readonly Lazy<Mailbox> Loaded = new Lazy<Mailbox>(() =>
        {
            var mailbox = JsonConvert.DeserializeObject<Mailbox>(File.ReadAllText(Path.Combine(Path.GetDirectoryName(typeof(Mailbox).Assembly.Location), "outlook.json")));
            foreach (var store in mailbox.Stores)
                foreach (var folder in store.AllFolders())
                    folder.StoreID = store.StoreID;
            return mailbox;
        });

        public static Mailbox Current => Loaded.Value;

        public List<string> Profiles { get; set; } = new List<string>();
        public string DefaultProfile { get; set; }
        public List<Store> Stores { get; set; } = new List<Store>();
        // The global address list's rows, keyed by property tag ("0x3001001F").
        public List<Dictionary<string, object>> AddressList { get; set; } = new List<Dictionary<string, object>>();

        internal static COMException NotFound(string what) => new COMException(what + " not found", MAPI_E_NOT_FOUND);
    }

    public class Application
    {
        // The MAPI profiles (on Windows: the registry's Outlook profiles) and the one marked as default.
        public string[] Profiles => Mailbox.Current.Profiles.ToArray();
        public string DefaultProfile => Mailbox.Current.DefaultProfile;

        public NameSpace GetNamespace(string type) => new NameSpace();
    }

    public class NameSpace
    {
        public string CurrentProfileName { get; private set; }

        // An empty profile logs on to the default one; a profile that doesn't exist is MAPI's "not found".
        public void Logon(object profile, object password, object showDialog, object newSession)
        {
            var name = profile as string;
            if (string.IsNullOrEmpty(name)) name = Mailbox.Current.DefaultProfile;
            if (!Mailbox.Current.Profiles.Contains(name, StringComparer.OrdinalIgnoreCase))
                throw new COMException($"The profile '{name}' is not valid. Enter a valid profile name.", Mailbox.MAPI_E_NOT_FOUND);
            CurrentProfileName = name;
        }

        public void Logoff() => CurrentProfileName = null;

        private Mailbox LoggedOn => CurrentProfileName != null ? Mailbox.Current : throw new COMException("Not logged on", unchecked((int)0x80040111));

        public List<Store> Stores => LoggedOn.Stores;

        public Store DefaultStore => LoggedOn.Stores.First();

        public MAPIFolder GetDefaultFolder(OlDefaultFolders folderType) =>
            DefaultStore.AllFolders().FirstOrDefault(f => f.DefaultFolder == (int)folderType) ?? throw Mailbox.NotFound("Default folder " + folderType);

        public MAPIFolder GetFolderFromID(string entryId, object storeId) =>
            LoggedOn.Stores.Where(s => storeId as string == null || s.StoreID == (string)storeId).SelectMany(s => s.AllFolders()).FirstOrDefault(f => f.EntryID == entryId)
            ?? throw Mailbox.NotFound("Folder " + entryId);

        public object GetItemFromID(string entryId, object storeId) =>
            LoggedOn.Stores.Where(s => storeId as string == null || s.StoreID == (string)storeId).SelectMany(s => s.AllFolders()).SelectMany(f => f.Items).FirstOrDefault(i => i.EntryID == entryId)
            ?? throw Mailbox.NotFound("Item " + entryId);

        public _AddressEntry GetAddressEntryFromID(string id) => throw Mailbox.NotFound("Address entry " + id);

        public AddressList GetGlobalAddressList() => new AddressList(LoggedOn.AddressList);
    }

    public class Store
    {
        public string StoreID { get; set; }
        public string DisplayName { get; set; }
        public List<MAPIFolder> Folders { get; set; } = new List<MAPIFolder>();

        public IEnumerable<MAPIFolder> AllFolders() => Folders.SelectMany(f => new[] { f }.Concat(f.AllFolders()));
    }

    public class MAPIFolder
    {
        public string EntryID { get; set; }
        public string StoreID { get; set; }
        public string Name { get; set; }
        public string DefaultMessageClass { get; set; }
        // The OlDefaultFolders value of a default folder, else 0.
        public int DefaultFolder { get; set; }
        public List<MAPIFolder> Folders { get; set; } = new List<MAPIFolder>();
        public List<Item> Items { get; set; } = new List<Item>();

        public IEnumerable<MAPIFolder> AllFolders() => Folders.SelectMany(f => new[] { f }.Concat(f.AllFolders()));

        // Saves a new item of the folder's class with these properties; it gets its entry id.
        public Item Add(IDictionary<string, object> properties)
        {
            var item = new Item();
            foreach (var p in properties) item[p.Key] = p.Value;
            item["MessageClass"] = DefaultMessageClass;
            item["EntryID"] = Guid.NewGuid().ToString("N").ToUpperInvariant();
            Items.Add(item);
            return item;
        }
    }

    // An item (contact, mail, appointment): its properties by their object-model name; a missing one reads as null.
    public class Item : Dictionary<string, object>
    {
        public Item() : base(StringComparer.OrdinalIgnoreCase) { }

        public new object this[string name]
        {
            get => TryGetValue(name, out var v) ? v : null;
            set => base[name] = value;
        }

        public string EntryID => (string)this["EntryID"];
    }

    // An address list, read as a MAPI table.
    public class AddressList
    {
        private readonly List<Dictionary<string, object>> _rows;

        internal AddressList(List<Dictionary<string, object>> rows) { _rows = rows; }

        public Recordset GetTable() => new Recordset(_rows);
    }

    // A MAPI table's rows read forward: Fields(tag).Value, where tag is a property tag in schema form
    // ("http://schemas.microsoft.com/mapi/proptag/0x3001001F"); a property the row lacks reads as null.
    public class Recordset
    {
        private readonly List<Dictionary<string, object>> _rows;
        private int _position;

        internal Recordset(List<Dictionary<string, object>> rows)
        {
            _rows = rows;
            Fields = tag => new Field(!EOF && _rows[_position].TryGetValue(tag.Substring(tag.LastIndexOf('/') + 1), out var v) ? v : null);
        }

        public Func<string, Field> Fields { get; }

        public bool EOF => _rows == null || _position >= _rows.Count;

        public void MoveNext() => _position++;

        public void Close() => _position = int.MaxValue;
    }

    public class Field
    {
        internal Field(object value) { Value = value; }

        public object Value { get; }
    }
}
