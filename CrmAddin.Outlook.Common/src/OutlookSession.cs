using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using Interop = Microsoft.Office.Interop.Outlook;

namespace CrmAddin.Outlook.Common
{
    /// <summary>
    /// The add-in's way to Outlook. A session of type Outlook logs on to a profile and reads and writes its mailbox
    /// (contacts folder and global address list, mail and calendar folders); an OutOfProcess session starts the server
    /// (CrmAddin.Outlook.Server) through its RPC client and hands every call to a session of type Outlook there.
    /// </summary>
    public class OutlookSession : IDisposable
    {
        private static readonly PropertyInfo[] ContactProperties = typeof(OutlookContact).GetProperties().Where(p => p.Name != nameof(OutlookContact._EntryType)).ToArray();

        // The global address list's columns and the contact properties they fill.
        private static readonly (string Tag, string Property)[] AddressEntryColumns =
        {
            (PropTags.PR_DISPLAYNAME, nameof(OutlookContact.FullName)), (PropTags.PR_SMTP_ADDRESS, nameof(OutlookContact.Email1Address)),
            (PropTags.PR_COMMENT, nameof(OutlookContact.Body)), (PropTags.PR_STREET_ADDRESS, nameof(OutlookContact.BusinessAddressStreet)),
            (PropTags.PR_LOCALITY, nameof(OutlookContact.BusinessAddressCity)), (PropTags.PR_STATE_OR_PROVINCE, nameof(OutlookContact.BusinessAddressState)),
            (PropTags.PR_POSTAL_CODE, nameof(OutlookContact.BusinessAddressPostalCode)), (PropTags.PR_COUNTRY, nameof(OutlookContact.BusinessAddressCountry)),
            (PropTags.PR_CALLBACK_TELEPHONE_NUMBER, nameof(OutlookContact.CallbackTelephoneNumber)), (PropTags.PR_BUSINESS_TELEPHONE_NUMBER, nameof(OutlookContact.BusinessTelephoneNumber)),
            (PropTags.PR_HOME_TELEPHONE_NUMBER, nameof(OutlookContact.HomeTelephoneNumber)), (PropTags.PR_PRIMARY_TELEPHONE_NUMBER, nameof(OutlookContact.PrimaryTelephoneNumber)),
            (PropTags.PR_BUSINESS2_TELEPHONE_NUMBER, nameof(OutlookContact.Business2TelephoneNumber)), (PropTags.PR_CELLULAR_TELEPHONE_NUMBER, nameof(OutlookContact.MobileTelephoneNumber)),
            (PropTags.PR_RADIO_TELEPHONE_NUMBER, nameof(OutlookContact.RadioTelephoneNumber)), (PropTags.PR_CAR_TELEPHONE_NUMBER, nameof(OutlookContact.CarTelephoneNumber)),
            (PropTags.PR_OTHER_TELEPHONE_NUMBER, nameof(OutlookContact.OtherTelephoneNumber)), (PropTags.PR_BEEPER_TELEPHONE_NUMBER, nameof(OutlookContact.PagerNumber)),
            (PropTags.PR_BUSINESS_FAX_NUMBER, nameof(OutlookContact.BusinessFaxNumber)), (PropTags.PR_HOME_FAX_NUMBER, nameof(OutlookContact.HomeFaxNumber)),
            (PropTags.PR_TELEX_NUMBER, nameof(OutlookContact.TelexNumber)), (PropTags.PR_ISDN_NUMBER, nameof(OutlookContact.IsdnNumber)),
            (PropTags.PR_HOME2_TELEPHONE_NUMBER, nameof(OutlookContact.Home2TelephoneNumber)), (PropTags.PR_TTYTDD_PHONE_NUMBER, nameof(OutlookContact.TtyTddTelephoneNumber)),
            (PropTags.PR_COMPANY_MAIN_PHONE_NUMBER, nameof(OutlookContact.CompanyMainTelephoneNumber))
        };

        private readonly RpcClient _rpc;
        private Interop.Application _app;
        private Interop.NameSpace _ns;
        private string _storeId;
        private string _contactsFolderId;
        private List<OutlookContact> _cache;
        private int _cached;

        public OutlookSession(SessionType sessionType)
        {
            // The server is built for the bitness of the Outlook it talks to; here that of this process.
            if (sessionType == SessionType.OutOfProcess) _rpc = new RpcClient(Environment.Is64BitProcess ? "x64" : "x86");
        }

        /// <summary>
        /// Logs on to the profile (empty: the default one) and opens the store and contacts folder (empty: the default
        /// store, and its default contacts folder).
        /// </summary>
        public void Initialize(string profile, string storeId, string contactsFolderId)
        {
            if (_rpc != null) { _rpc.Invoke(nameof(Initialize), profile, storeId, contactsFolderId); return; }
            Logon(profile);
            _storeId = string.IsNullOrEmpty(storeId) ? _ns.DefaultStore.StoreID : storeId;
            _contactsFolderId = string.IsNullOrEmpty(contactsFolderId) ? GetDefaultFolderId((long)Interop.OlDefaultFolders.olFolderContacts) : contactsFolderId;
        }

        public void Logon(string profile)
        {
            if (_rpc != null) { _rpc.Invoke(nameof(Logon), profile); return; }
            _app = _app ?? new Interop.Application();
            _ns = _app.GetNamespace("MAPI");
            _ns.Logon(profile, Type.Missing, false, true);
        }

        public void LogOffOrShutDown()
        {
            if (_rpc != null) { _rpc.Invoke(nameof(LogOffOrShutDown)); return; }
            _ns?.Logoff();
            _ns = null;
        }

        public OutlookProfile[] GetProfiles()
        {
            if (_rpc != null) return _rpc.Invoke<OutlookProfile[]>(nameof(GetProfiles));
            _app = _app ?? new Interop.Application();
            return _app.Profiles.Select(p => new OutlookProfile { Name = p, IsDefault = p == _app.DefaultProfile }).ToArray();
        }

        public Store[] GetStores()
        {
            if (_rpc != null) return _rpc.Invoke<Store[]>(nameof(GetStores));
            return _ns.Stores.Select(s => new Store { Id = s.StoreID, Name = s.DisplayName, IsDefault = s.StoreID == _ns.DefaultStore.StoreID }).ToArray();
        }

        public string GetDefaultFolderId(long folderType)
        {
            if (_rpc != null) return _rpc.Invoke<string>(nameof(GetDefaultFolderId), folderType);
            return _ns.GetDefaultFolder((Interop.OlDefaultFolders)folderType).EntryID;
        }

        /// <summary>
        /// The folders under the parent folder (none: the store's top folders) of the store of that name.
        /// </summary>
        public Folder[] GetSubFolders(string storeName, string parentFolderId)
        {
            if (_rpc != null) return _rpc.Invoke<Folder[]>(nameof(GetSubFolders), storeName, parentFolderId);
            var store = _ns.Stores.First(s => s.DisplayName == storeName);
            var folders = parentFolderId == null ? store.Folders : _ns.GetFolderFromID(parentFolderId, store.StoreID).Folders;
            return folders.Select(ToFolder).ToArray();
        }

        /// <summary>
        /// The folder with that id in that store, or null when the store has none.
        /// </summary>
        public Folder LookForFolder(string storeId, string folderId)
        {
            if (_rpc != null) return _rpc.Invoke<Folder>(nameof(LookForFolder), storeId, folderId);
            try
            {
                return ToFolder(_ns.GetFolderFromID(folderId, storeId));
            }
            catch (COMException)
            {
                return null;
            }
        }

        public OutlookContact[] Search(SerializableSearchParameters searchParameters)
        {
            if (_rpc != null) return _rpc.Invoke<OutlookContact[]>(nameof(Search), searchParameters);
            var found = Contacts().Where(c => Matches(c, searchParameters)).Skip(searchParameters.Offset);
            return (searchParameters.Count > 0 ? found.Take(searchParameters.Count) : found).ToArray();
        }

        /// <summary>
        /// Reads every contact and address entry, for GetItems to page through.
        /// </summary>
        public void InitializeCache()
        {
            if (_rpc != null) { _rpc.Invoke(nameof(InitializeCache)); return; }
            _cache = Contacts();
            _cached = 0;
        }

        public OutlookContact[] GetItems(long count)
        {
            if (_rpc != null) return _rpc.Invoke<OutlookContact[]>(nameof(GetItems), count);
            var page = _cache.Skip(_cached).Take((int)count).ToArray();
            _cached += page.Length;
            return page;
        }

        /// <summary>
        /// The contact's picture (the bytes of its contact picture), or null.
        /// </summary>
        public byte[] GetPictureBytes(OutlookContact contact)
        {
            // A byte array crosses the pipe as a base64 text.
            if (_rpc != null) return Convert.FromBase64String(_rpc.Invoke<string>(nameof(GetPictureBytes), contact) ?? "");
            if (OutlookContact.GetRdoType(contact._EntryType) != RdoType.CONTACT) return null;
            return ((Interop.Item)_ns.GetItemFromID(contact.EntryID, _storeId))["ContactPicture"] is string picture ? Convert.FromBase64String(picture) : null;
        }

        /// <summary>
        /// The folder's mails from or to the address, dated (sent on, or received) between the dates, newest first.
        /// </summary>
        public OutlookMailItem[] GetRelatedMailItems(string folderId, string emailAddress, DateTime startDate, DateTime endDate, long count)
        {
            if (_rpc != null) return _rpc.Invoke<OutlookMailItem[]>(nameof(GetRelatedMailItems), folderId, emailAddress, startDate, endDate, count);
            return _ns.GetFolderFromID(folderId, _storeId).Items
                .Select(i => new OutlookMailItem
                {
                    EntryID = i.EntryID, ConversationTopic = i["ConversationTopic"] as string, Body = i["Body"] as string, SenderName = i["SenderName"] as string,
                    SenderEmailAddress = i["SenderEmailAddress"] as string, To = i["To"] as string, Sent = i["Sent"] as bool? ?? false, SentOn = Utc(i["SentOn"]), ReceivedTime = Utc(i["ReceivedTime"])
                })
                .Where(m => (HasAddress(m.SenderEmailAddress, emailAddress) || HasAddress(m.To, emailAddress)) && Between(m.Sent ? m.SentOn : m.ReceivedTime, startDate, endDate))
                .OrderByDescending(m => m.Sent ? m.SentOn : m.ReceivedTime).Take((int)count).ToArray();
        }

        /// <summary>
        /// The calendar folder's appointments that the address organizes or attends, or that link the parent record,
        /// starting between the dates, earliest first.
        /// </summary>
        public OutlookAppointment[] GetRelatedAppointments(string folderId, string parentRecordId, string emailAddress, DateTime startDate, DateTime endDate, long count)
        {
            if (_rpc != null) return _rpc.Invoke<OutlookAppointment[]>(nameof(GetRelatedAppointments), folderId, parentRecordId, emailAddress, startDate, endDate, count);
            return _ns.GetFolderFromID(folderId, _storeId).Items
                .Where(i => HasAddress(i["Organizer"] as string, emailAddress) || HasAddress(i["RequiredAttendees"] as string, emailAddress)
                            || (parentRecordId != null && HasAddress(i["Links"] as string, parentRecordId)))
                .Select(i => new OutlookAppointment
                {
                    Id = i.EntryID, Subject = i["Subject"] as string, Body = i["Body"] as string, Location = i["Location"] as string, Organizer = i["Organizer"] as string,
                    RequiredAttendees = i["RequiredAttendees"] as string, UtcStart = Utc(i["StartUTC"]), UtcEnd = Utc(i["EndUTC"])
                })
                .Where(a => Between(a.UtcStart, startDate, endDate)).OrderBy(a => a.UtcStart).Take((int)count).ToArray();
        }

        /// <summary>
        /// Saves a new contact in the contacts folder and gives its id; address entries can't be added (empty id).
        /// </summary>
        public string AddItem(OutlookContact contact)
        {
            if (_rpc != null) return _rpc.Invoke<string>(nameof(AddItem), contact);
            if (OutlookContact.GetRdoType(contact._EntryType) != RdoType.CONTACT) return "";
            var properties = ContactProperties.Where(p => p.Name != nameof(OutlookContact.EntryID) && p.GetValue(contact) != null).ToDictionary(p => p.Name, p => p.GetValue(contact));
            return _ns.GetFolderFromID(_contactsFolderId, _storeId).Add(properties).EntryID;
        }

        private List<OutlookContact> Contacts()
        {
            var contacts = _ns.GetFolderFromID(_contactsFolderId, _storeId).Items.Select(item =>
            {
                var c = new OutlookContact { _EntryType = RdoType.CONTACT.ToString() };
                foreach (var p in ContactProperties) p.SetValue(c, item[p.Name] as string);
                return c;
            }).ToList();

            // The global address list, read as a MAPI table; entries hidden from it are left out.
            using (var table = new MapiTableRecordSet(_ns.GetGlobalAddressList().GetTable()))
            {
                for (; !table.Eof; table.MoveNext())
                {
                    if (table.ReadBool(PropTags.PR_ATTR_HIDDEN)) continue;
                    var c = new OutlookContact { EntryID = table[PropTags.PR_LONGTERM_ENTRYID_FROM_TABLE], _EntryType = RdoType.EXCHANGEUSER.ToString() };
                    foreach (var (tag, property) in AddressEntryColumns)
                    {
                        var value = table[tag];
                        if (value.Length > 0) typeof(OutlookContact).GetProperty(property).SetValue(c, value);
                    }
                    contacts.Add(c);
                }
            }
            return contacts;
        }

        private static bool Matches(OutlookContact c, SerializableSearchParameters p)
        {
            var emails = new[] { c.Email1Address, c.Email2Address, c.Email3Address };
            var names = string.Join(" ", c.FullName, c.FirstName, c.LastName, c.CompanyName);
            return (string.IsNullOrEmpty(p.Id) || p.Id == c.EntryID)
                   && (string.IsNullOrEmpty(p.TelephoneNumber) || ContactProperties.Where(pi => pi.Name.EndsWith("Number")).Select(pi => Digits(pi.GetValue(c) as string)).Any(d => d.Length > 0 && d.EndsWith(Digits(p.TelephoneNumber))))
                   && (string.IsNullOrEmpty(p.EmailAddress) || emails.Any(e => string.Equals(e, p.EmailAddress, StringComparison.OrdinalIgnoreCase)))
                   && (p.Names == null || p.Names.All(n => Contains(names, n)))
                   && (string.IsNullOrEmpty(p.Query) || Contains(names + " " + string.Join(" ", emails), p.Query));
        }

        private static Folder ToFolder(Interop.MAPIFolder f) => new Folder { Id = f.EntryID, Name = f.Name, DefaultMessageClass = f.DefaultMessageClass };

        private static string Digits(string s) => new string((s ?? "").Where(char.IsDigit).ToArray());

        private static bool Contains(string text, string part) => text?.IndexOf(part, StringComparison.OrdinalIgnoreCase) >= 0;

        // Address lists are "a@x; b@y".
        private static bool HasAddress(string list, string address) =>
            !string.IsNullOrEmpty(address) && (list ?? "").Split(';').Any(a => a.Trim().Equals(address, StringComparison.OrdinalIgnoreCase));

        private static DateTime Utc(object value) => value is DateTime d ? d.ToUniversalTime() : default(DateTime);

        private static bool Between(DateTime utc, DateTime start, DateTime end) => utc >= start.ToUniversalTime() && utc <= end.ToUniversalTime();

        public void Dispose()
        {
            _rpc?.Dispose();
        }
    }
}
