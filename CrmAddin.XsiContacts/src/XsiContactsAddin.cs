/*
 * Exposes a directory service as an address book add-in with group, personal and enterprise record
 * types, and only the personal type is built with two extra flags. LoadWithCredentials must run
 * first. It stores the credentials, picks either a per-call CTI client or a long-lived HTTP client
 * from the branding provider list, and records the directory mode. Reading is handed to
 * XsiContactsCursor, while Save and Delete write personal entries through whichever transport was
 * chosen. Record ids hold the entry name, a delimiter and the record type id, and UnhackId strips
 * that suffix before an id goes back to the service.
 */
using Device.Xsi.Client;
using Device.Xsi.Client.Cti;
using Device.Xsi.Client.Http;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using IXRIRIX.Common;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Storage;

namespace CrmAddin.XsiContacts
{
    [CrmAddinDescription(Author = "Galnotec", Description = AddinDescription)]
    public class XsiContactsAddin : CrmAddinBase, IPersistentCrmAddin, ICursorFeature, IModifyFeature, IActionFeature, IDisposable
    {
        /// <summary>
        /// Joins the entry name to the record type id inside record ids; because UnhackId splits at
        /// its last occurrence, a name that itself contains the delimiter still comes back intact.
        /// </summary>
        private const string HackDelimiter = "@@@";
        private const string AddinDescription = "Directory";

        public XsiContactsAddin(string id) : base(id)
        {
            // The cursor tags fetched records with these same instances, so they must exist before
            // any cursor is created.
            GroupRecordType = new AddressBookRecordType(this, "#Xsi_Group", "Group");
            EnterpriseRecordType = new AddressBookRecordType(this, "#Xsi_Enterprise", "Enterprise");
            PersonalRecordType = new AddressBookRecordType(this, "#Xsi_Personal", "Personal", true, true);
            RecordTypes = new[]
            {
                GroupRecordType,
                PersonalRecordType,
                EnterpriseRecordType
            };
        }

        public AddressBookRecordType EnterpriseRecordType { get; }
        internal AddressBookRecordType GroupRecordType { get; }
        internal AddressBookRecordType PersonalRecordType { get; }

        public override string Description => AddinDescription;

        internal LoginCredentials Credentials { get; private set; }

        /// <summary>
        /// Each call builds a new client from the stored credentials, so the caller owns and must
        /// dispose it; Credentials is dereferenced here, so LoadWithCredentials has to have run.
        /// </summary>
        internal Task<XsiCtiClient> CreateCtiClient()
        {
            return XsiCtiClient.FromBranding(Credentials.Username, Credentials.Password, Credentials.ServerOrDefault);
        }

        /// <summary>
        /// When the branding profile list contains the CTI provider, IsCti is set and a short-lived
        /// client is opened only to read the directory mode. Otherwise an HTTP client is created
        /// along with the user profile, kept in HttpClient for every later call, and released in
        /// Dispose.
        /// </summary>
        public async Task LoadWithCredentials(LoginCredentials creds, string partnerId)
        {
            this.Credentials = creds;
            var profiles = Branding.Current.GetStringArray("ProviderProfileStringArray");
            if (profiles.Contains("CtiXsiProvider"))
            {
                IsCti = true;
                using (var c = await CreateCtiClient())
                {
                    var p = await c.GetProfile();
                    this.DirectoryMode = p.DirectoryMode;
                }
            }
            else
            {
                IsCti = false;
                // Judging by how the result is used, Item1 is what the GetUserProfile callback
                // returned and Item2 is the initialized client.
                var credentials = await XsiHttpClient.InitializeWith(
                    client => client.GetUserProfile(),
                    creds.Username,
                    creds.Password,
                    creds.AccessToken?.Value,
                    creds.ServerOrDefault,
                    Branding.Xsi.XsiEventsUrl.Value,
                    Branding.Xsi.UserAgent,
                    2,
                    path: creds.Path);

                this.HttpClient = credentials.Item2;
                this.DirectoryMode = credentials.Item1.DirectoryMode;
            }
        }

        internal bool IsCti { get; private set; }
        internal XsiHttpClient HttpClient { get; private set; }
        internal DirectoryMode DirectoryMode { get; private set; }


        /// <summary>
        /// Storage-based loading is refused, so the add-in only becomes usable through
        /// LoadWithCredentials.
        /// </summary>
        public override Task Load(IKeyValueStorage storage)
        {
            throw new NotSupportedException("Please use LoadWithCredentials method");
        }

        public override Task Unload()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// The cursor reads IsCti, HttpClient and DirectoryMode from this instance while it
        /// fetches, so it should be created only after loading.
        /// </summary>
        public ICursor GetCursor(CursorParameters p)
        {
            return new XsiContactsCursor(this, p);
        }

        public bool SupportsDelta => false;

        /// <summary>
        /// The entry name is split by ExtractName into contact and company, and each part is mapped
        /// from null to empty, HTML-decoded and passed through FixBrokenChars. The record id is the
        /// raw entry name tagged with the type; for example, name 'Jane; Acme' becomes 'Jane;
        /// Acme@@@' followed by the type id.
        /// </summary>
        public static AddressBookRecord CreateRecordFrom(PersonalEntry e, AddressBookRecordType type)
        {
            var contactName = e.ExtractName(out var companyName);

            return new AddressBookRecord(type, HackId(e.name, type), new[]
            {
                new AddressBookField(AddressBookFieldDescriptor.ContactName, HttpUtility.HtmlDecode(contactName ?? string.Empty).FixBrokenChars()),
                new AddressBookField(AddressBookFieldDescriptor.CompanyName, HttpUtility.HtmlDecode(companyName ?? string.Empty).FixBrokenChars()),
                new AddressBookField(AddressBookFieldDescriptor.Phone, e.number)
            });
        }

        private static string HackId(string name, AddressBookRecordType type)
        {
            return name + HackDelimiter + type.Id;
        }

        private static string UnhackId(string hackedId)
        {
            // Searching from the end keeps any delimiter inside the name. An id with no delimiter
            // at all is returned unchanged.
            var index = hackedId.LastIndexOf(HackDelimiter, StringComparison.OrdinalIgnoreCase);
            if (index < 0)
            {
                return hackedId;
            }

            return hackedId.Substring(0, index);
        }


        /// <summary>
        /// The null id is what Save reads as a new entry, so nothing is deleted before that entry
        /// is first written.
        /// </summary>
        public AddressBookRecord CreateEmptyRecord(string typeId)
        {
            return new AddressBookRecord(this.FindAddressBookRecordTypeById(typeId), null, new[]
            {
                new AddressBookField(AddressBookFieldDescriptor.CompanyName, null),
                new AddressBookField(AddressBookFieldDescriptor.ContactName, null),
                new AddressBookField(AddressBookFieldDescriptor.Phone, null)
            });
        }

        public async Task<AddressBookRecord> Save(AddressBookRecord addressBookRecord)
        {
            // A record is rejected before anything is sent unless it has a contact or company name
            // and a first phone number.
            if (addressBookRecord.ContactName.IsNullOrEmpty() && addressBookRecord.CompanyName.IsNullOrEmpty())
                throw new UserFriendlyException("Please enter all mandatory fields");
            if (addressBookRecord.TelephoneNumbers.FirstOrDefault().IsNullOrEmpty())
                throw new UserFriendlyException("Please enter all mandatory fields");

            // Builds the stored entry name, turning semicolons inside either part into commas so
            // that '; ' only separates contact from company. For example, contact 'Doe; Jane' with
            // company 'Acme' gives 'Doe, Jane; Acme'. With no company the name is just the
            // contact, and with no contact it starts with '; '.
            var id = addressBookRecord.ContactName.ToStringEmptyIfNull().Replace(';', ',');
            if (!addressBookRecord.CompanyName.IsNullOrEmpty())
            {
                var company = addressBookRecord.CompanyName.Replace(';', ',');
                id = id + "; " + company;
            }

            // The entry name is also its id and the service refuses a second entry of the same
            // name, so an edit that keeps the name is done as delete then save. An edit that
            // renames deletes the old entry only after the new one is saved, so a failed save
            // leaves the old entry in place.
            var renamed = !String.IsNullOrEmpty(addressBookRecord.Id) && !String.Equals(UnhackId(addressBookRecord.Id), id, StringComparison.OrdinalIgnoreCase);
            if (!String.IsNullOrEmpty(addressBookRecord.Id) && !renamed)
            {
                await Delete(addressBookRecord);
            }

            var xsiPersonal = new Personal()
            {
                entry = new[]
                {
                    new PersonalEntry
                    {
                        name = id,
                        number = addressBookRecord.TelephoneNumbers.FirstOrDefault()
                    }
                },
            };

            if (this.IsCti)
            {
                using (var client = await this.CreateCtiClient())
                {
                    await client.SavePersonalRecord(xsiPersonal);
                }
            }
            else
            {
                await HttpClient.SavePersonalRecord(xsiPersonal);
            }

            // Delete strips the suffix from the record's still-unchanged old id, so this removes
            // the entry under its previous name.
            if (renamed)
            {
                await Delete(addressBookRecord);
            }

            // The id is rebuilt from the new entry name, so a later save or delete targets the
            // entry just written.
            return addressBookRecord.AssignId(HackId(id, addressBookRecord.Type));
        }

        /// <summary>
        /// The CTI path opens and connects its own client for this one delete; the HTTP path reuses
        /// the client made at load.
        /// </summary>
        public async Task Delete(AddressBookRecord addressBookRecord)
        {
            if (this.IsCti)
            {
                using (var client = await this.CreateCtiClient())
                {
                    await client.ConnectAsync();
                    await client.DeletePersonalRecord(UnhackId(addressBookRecord.Id));
                }
            }
            else
            {
                await HttpClient.DeletePersonalRecord(UnhackId(addressBookRecord.Id));
            }
        }


        /// <summary>
        /// Both actions are of the ApplicationToPerform kind, and DoAction throws for any action
        /// handed back to it.
        /// </summary>
        public AddinAction[] GetActions(AddinRecord addinRecord)
        {
            return new[]
            {
                new AddinAction(addinRecord, "ShowRecord", AddinActionKind.ApplicationToPerform)
                {
                    DisplayText = "Show Contact",
                    ImageSet = null
                },
                new AddinAction(addinRecord, "ShowRecordInEditMode", AddinActionKind.ApplicationToPerform)
                {
                    DisplayText = "Edit Contact",
                    ImageSet = null
                }
            };
        }

        public Task DoAction(AddinAction addinAction)
        {
            throw new NotSupportedException("Application to perform!");
        }

        /// <summary>
        /// Only the HTTP client is held across calls; CTI clients are disposed in the using blocks
        /// that create them.
        /// </summary>
        public void Dispose()
        {
            HttpClient?.Dispose();
        }
    }
}
