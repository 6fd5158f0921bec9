/*
 * Connects a CRM addin host to classic Outlook through an out-of-process OutlookSession. Load
 * reads the stored settings, initializes the session against the configured profile, store and
 * contacts folder, and builds two address book record types that share the related-data types made
 * from the configured folders. Search and Save convert between OutlookContact objects and
 * AddressBookRecord by matching property names to field descriptors through reflection.
 * Related-data queries go through the requested folder types one by one, drawing down a shared
 * record budget, and then page the combined list in memory. Load must run before any member that
 * uses Session or the record types; Unload logs off and drops the session.
 */
using CrmAddin.Outlook.Common;
using Microsoft.Office.Interop.Outlook;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Outlook
{
    /// <summary>
    /// These attributes declare the capabilities: contacts can be added but not edited, and records
    /// can be shown but no activities created. Save and Delete below follow the same limits.
    /// </summary>
    [CrmAddinDescription(Author = "XYZ", Description = AddinDescription)]
    [CrmAddinModifyFeatureParameters(CanAddContact = true, CanEditContact = false)]
    [CrmAddinActionFeatureParameters(CanCreateActivity = false, CanShowActivity = false, CanShowRecord = true)]
    public class OutlookAddin : CrmAddinBase, IActionFeature, ICursorFeature, ISearchFeature, IDisposable, IModifyFeature, IRelatedDataFeature
    {
        private const string AddinDescription = "Microsoft Outlook (Classic)";
        /// <summary>
        /// Created in Load and null until then. CreateEmptyRecord, the record converters and
        /// ShowRecord compare type ids against this field and the next one.
        /// </summary>
        private AddressBookRecordType _contactItemRecordType;
        private AddressBookRecordType _addressEntryRecordType;
        private OutlookSettings _settings;
        private bool disposedValue;
        /// <summary>
        /// A separate session, created lazily for configuration, that is never initialized here and
        /// is disposed only in Dispose.
        /// </summary>
        private OutlookSession _configSession;

        public override string Description => AddinDescription;
        public bool SupportsDelta => false;
        internal OutlookSession Session { get; private set; }

        public OutlookAddin(string id) : base(id)
        {
        }

        /// <summary>
        /// The first call creates the config session and every later call reuses it.
        /// </summary>
        public override ICrmConfiguration CreateConfiguration() => new OutlookConfig(this, _configSession ?? (_configSession = new OutlookSession(SessionType.OutOfProcess)));

        private async Task UpgradeSettingsAsync()
        {
            // When the stored version is below 4, only the version number is stamped and saved;
            // for example, 2 becomes 4 and is written back, while 4 or higher is left untouched.
            const int CurrentVersion = 4;
            if (CurrentVersion > _settings.Version)
            {
                Logger.Info($"Settings need to be upgraded, this may take a few seconds...");

                _settings.Version = CurrentVersion;
                await _settings.Save().ConfigureAwait(false);
            }
        }

        public override async Task Load(IKeyValueStorage storage)
        {
            // A null storage argument throws before any settings or session exist.
            _settings = await OutlookSettings.LoadAsync(storage ?? throw new ArgumentNullException(nameof(storage))).ConfigureAwait(false);

            // Session is assigned before Initialize runs, so a failing Initialize still leaves it
            // set for Unload or Dispose to clean up.
            Session = new OutlookSession(SessionType.OutOfProcess);
            try
            {
                Session.Initialize(_settings.Profile, _settings.StoreId, _settings.ContactsFolderId);
            }
            catch (AggregateException ex) when (ex.GetBaseException().InnerException is System.IO.FileNotFoundException fex && fex.FileName == null)
            {
                // The filter matches only an AggregateException whose base exception has a
                // FileNotFoundException inner exception with no file name. Any other
                // initialization failure propagates unchanged.
                throw new UserFriendlyException("You may not have Outlook (Classic) installed. Consider upgrading to the Outlook People addin.", ex);
            }

            await UpgradeSettingsAsync().ConfigureAwait(false);

            // Each configured folder becomes a type whose Id is "messageClass#folderId", for
            // example "IPM.Appointment#F1". GetFolderTypeAndId, GetActions and ShowRecord later
            // split this Id at the first '#'.
            var relatedDataRecordTypes = _settings.RelatedDataFolders.Select(f => new RelatedDataRecordType(this, $"{f.DefaultMessageClass}#{f.Id}", f.Name, RelatedDataKind.Activity)).ToArray();
            // The type Id is the RdoType name, and OutlookContactToAddressBookRecord uses it to
            // map an entry type back to one of these two instances.
            _contactItemRecordType = new AddressBookRecordType(this, RdoType.CONTACT.ToString(), "Contact", true, false, relatedDataRecordTypes);
            _addressEntryRecordType = new AddressBookRecordType(this, RdoType.EXCHANGEUSER.ToString(), "Address entry", false, false, relatedDataRecordTypes);
            RecordTypes = new[] { _contactItemRecordType, _addressEntryRecordType };
        }

        public override Task Unload()
        {
            // A failed logoff is logged and swallowed, so the session is still disposed and
            // cleared and Unload always completes.
            try
            {
                Session?.LogOffOrShutDown();
            }
            catch (System.Exception ex)
            {
                Logger.Exception(ex);
            }
            Session?.Dispose();
            // Clearing Session lets a later Dispose skip it, because the null-conditional call
            // sees nothing.
            Session = null;
            return Task.CompletedTask;
        }

        public AddinAction[] GetActions(AddinRecord addinRecord)
        {
            // itemType feeds both the display text and the image resource name "Outlook"+itemType.
            // For example, "IPM.Note#1" gives "Mail", "IPM.Contact#x" gives "Contact", and
            // "Task#y" gives "Task".
            string itemType = "Addin";
            if (addinRecord is AddressBookRecord) itemType = "Contact";
            else if (addinRecord is RelatedDataRecord record)
            {
                // A split limit of 2 keeps any further '#' inside the folder id part, which is not
                // used here.
                string[] tmp = record.Type.Id.Split(new[] { '#' }, 2);
                if ("IPM.Note" == tmp[0]) itemType = "Mail"; //Mapi
                else if ("IPM.Appointment" == tmp[0]) itemType = "Appointment"; //Rdo
                else if (tmp[0].StartsWith("IPM.")) itemType = tmp[0].Substring(4); //Other mapi
                else itemType = tmp[0]; //Other rdo
            }
            return new[] { new AddinAction(addinRecord, "ShowRecordInEditMode", AddinActionKind.Default) { DisplayText = "Show " + itemType + " in edit mode", ImageSet = ImageSet.FromResourcesOfCallingAssembly("Outlook" + itemType) } };
        }

        public Task DoAction(AddinAction action)
        {
            // A null action or any other action name falls through to NotImplementedException.
            // ShowRecord is async void, so the returned task does not wait for the display to
            // finish and does not carry its exceptions.
            if ("ShowRecordInEditMode".Equals(action?.Action))
            {
                ShowRecord(action.Record);
                return Task.CompletedTask;
            }
            throw new NotImplementedException();
        }

        public ICursor GetCursor(CursorParameters p) => new OutlookCursor(this, p);

        public AddressBookRecord CreateEmptyRecord(string typeId)
        {
            // Any typeId other than the address entry type id, including null, produces a contact
            // entry.
            var c = new OutlookContact
            {
                _EntryType = (_addressEntryRecordType.Id.Equals(typeId, StringComparison.Ordinal) ? RdoType.EXCHANGEUSER : RdoType.CONTACT).ToString()
            };
            // keepEmptyFields is true, so every property that has a descriptor shows up as a field
            // even though its value is null.
            return OutlookContactToAddressBookRecord(c, true, true);
        }

        public Task<AddressBookRecord> Save(AddressBookRecord addressBookRecord)
        {
            if (addressBookRecord == null) throw new ArgumentNullException(nameof(addressBookRecord));
            // Only records with an empty Id are accepted, so Save can create records but never
            // update them.
            if (!string.IsNullOrEmpty(addressBookRecord.Id)) throw new NotSupportedException("Updating records is not supported");
            // AddItem returns the new entry id. A null or empty id counts as failure and leads to
            // the UserFriendlyException below.
            string nId = Session.AddItem(AddressBookRecordToOutlookContact(addressBookRecord));
            if (!string.IsNullOrEmpty(nId)) return Task.FromResult(addressBookRecord.AssignId(nId));
            throw new UserFriendlyException("Save failed");
        }

        public Task Delete(AddressBookRecord addressBookRecord)
        {
            throw new NotSupportedException("Deleting records is not supported");
        }

        public Task<AddressBookRecord[]> Search(SearchParameters searchParameters)
        {
            // Null contact properties are left out of each record. The picture field exists only
            // when WithPictures is set, and it is then filled by one GetContactPicture call per
            // contact.
            var result = Session.Search(SerializableSearchParameters.FromSearchParameters(searchParameters));
            var records = new List<AddressBookRecord>();
            foreach (var contact in result)
            {
                AddressBookRecord record = OutlookContactToAddressBookRecord(contact, searchParameters.WithPictures, false);
                AddressBookField pictureField = record.Fields.FirstOrDefault(f => f.Descriptor == AddressBookFieldDescriptor.Picture);
                if (pictureField != null) pictureField.Value = GetContactPicture(contact);
                records.Add(record);
            }
            return Task.FromResult(records.ToArray());
        }

        internal AddressBookRecord OutlookContactToAddressBookRecord(OutlookContact c, bool withPictures, bool keepEmptyFields)
        {
            var fields = new List<AddressBookField>();

            // Descriptors are the non-public static fields of FieldDescriptors. The lookup below
            // matches them by field name.
            var descriptors = typeof(FieldDescriptors).GetFields(BindingFlags.NonPublic | BindingFlags.Static);
            _ = descriptors[0].GetValue(null); //Initialize fields if not yet

            foreach (var prop in c.GetType().GetProperties())
            {
                object val = prop.GetValue(c);
                if (val != null || keepEmptyFields)
                {
                    // The field name is compared to the property name ignoring case, so any
                    // property without a same-named descriptor field is dropped.
                    var descriptor = descriptors.FirstOrDefault(d => d.Name.Equals(prop.Name, StringComparison.OrdinalIgnoreCase))?.GetValue(null) as AddressBookFieldDescriptor;
                    if (descriptor != null) fields.Add(new AddressBookField(descriptor, val));
                }
            }

            // Only a placeholder slot with a null value is added here.
            if (withPictures) fields.Add(new AddressBookField(AddressBookFieldDescriptor.Picture, null)); //Optional picture that caller has to provide

            // An entry type of CONTACT picks the contact record type, and any other entry type
            // picks the address entry type.
            return new AddressBookRecord(OutlookContact.GetRdoType(c._EntryType) == RdoType.CONTACT ? _contactItemRecordType : _addressEntryRecordType, c.EntryID, fields.ToArray());
        }

        private OutlookContact AddressBookRecordToOutlookContact(AddressBookRecord rec)
        {
            var outlookContact = new OutlookContact
            {
                _EntryType = (rec.Type.Id.Equals(_addressEntryRecordType.Id, StringComparison.Ordinal) ? RdoType.EXCHANGEUSER : RdoType.CONTACT).ToString()
            };

            foreach (var prop in outlookContact.GetType().GetProperties())
            {
                // This direction matches on the descriptor Id instead of the field name.
                // Properties with no matching field keep their default values.
                var field = rec.Fields.FirstOrDefault(f => f.Descriptor.Id.Equals(prop.Name, StringComparison.OrdinalIgnoreCase));
                if (field != null) prop.SetValue(outlookContact, field.Value);
            }

            // For records coming from Save this Id is empty, which AddItem receives as a new item.
            outlookContact.EntryID = rec.Id;

            return outlookContact;
        }

        /// <summary>
        /// A timeout is logged and yields no picture. Other exceptions from GetPictureBytes
        /// propagate to the caller.
        /// </summary>
        internal RawImage GetContactPicture(OutlookContact contact)
        {
            try
            {
                return GetRawImageFromBytesOrNull(Session.GetPictureBytes(contact));
            }
            catch (TimeoutException)
            {
                Logger.Error("Timed out waiting for picture for " + contact.EntryID);
                return null;
            }
        }

        private static RawImage GetRawImageFromBytesOrNull(byte[] bytes)
        {
            // Null or zero-length bytes give null, and any exception thrown while building the
            // image is swallowed to null as well.
            try { return bytes?.Length > 0 ? new RawImage(bytes) : null; }
            catch { return null; }
        }

        /// <summary>
        /// Attaches to a running Outlook through the COM running object table; if that fails with
        /// COMException or yields nothing, a new Outlook instance is started. The profile and store
        /// come from the record's own addin.
        /// </summary>
        private async void ShowRecord(AddinRecord record)
        {
            var addin = record.CrmAddin as OutlookAddin;

            Application app = null;
            try
            {
                app = Marshal.GetActiveObject("Outlook.Application") as Application;
            }
            catch (COMException) { }
            if (app == null) app = Activator.CreateInstance(Type.GetTypeFromProgID("Outlook.Application")) as Application;

            NameSpace ns = null;
            dynamic item = null;
            try
            {
                ns = app.GetNamespace("MAPI");
                // The Logon call passes the configured profile, shows no dialog and asks for a new
                // session.
                ns.Logon(addin._settings.Profile, Type.Missing, false, true);

                // An address book record uses its type id as is. A related-data record uses the
                // part before '#', so "IPM.Appointment#F1" becomes "IPM.Appointment". Any other
                // record type throws NotSupportedException.
                var type = (record as AddressBookRecord)?.Type.Id ?? (record as RelatedDataRecord)?.Type.Id.Substring(0, ((record as RelatedDataRecord)?.Type.Id.IndexOf('#')).Value) ?? throw new NotSupportedException("Cannot show records of type " + record.GetType().Name);
                string id = record.Id;
                var date = default(DateTime);
                if (record is RelatedDataRecord)
                { //Record contains recordid and date, so this is a recurring appointment item which should pop the seriesitem with historical item
                    var tmp = id.Split('|');
                    // An id such as "E|x|T" yields entry id "E" and a date built from T as ticks;
                    // the middle part is ignored. With any other shape, or T not numeric, date
                    // stays default and the plain item is shown.
                    if (3 == tmp.Length && long.TryParse(tmp[2], out long ticks)) date = new DateTime(ticks);
                    id = tmp[0];
                }

                // Address entries open their Details dialog. Contact and folder items are looked
                // up by id in the configured store instead.
                if (_addressEntryRecordType.Id == type) (ns.GetAddressEntryFromID(id) as _AddressEntry).Details();
                else
                {
                    item = ns.GetItemFromID(id, addin._settings.StoreId);
                    if (item == null) throw new InvalidOperationException("Could not retrieve item with id '" + id + "' for popping.");
                    bool showedInstead = false;
                    // A specific occurrence is looked for only when a date was given and the item
                    // is a series master; otherwise the item itself is displayed.
                    if (date != default(DateTime) && item.RecurrenceState == (int)OlRecurrenceState.olApptMaster)
                    { //This was a recurring series and we need specific item
                        // ConfigureAwait(true) resumes on the captured context, so the following
                        // COM call to Display runs where it started.
                        showedInstead = await ShowRecurringAppointmentOccurrenceOrExceptionAsync(item, date).ConfigureAwait(true);
                    }
                    if (!showedInstead) item.Display(false);
                }

            }
            catch (System.Exception ex)
            {
                Logger.Exception(ex);
                // Because the method is async void, the rethrown exception is raised on the
                // synchronization context and not returned to DoAction's caller.
                throw;
            }
            finally
            {
                item = null;
                ns = null;
                app = null;
            }
        }

        /// <summary>
        /// Returns true once it has handled the display, including when the user cancels, so the
        /// caller does not show the master too. Returns false when the pattern is missing or empty,
        /// or when no occurrence or exception matches the date, and the caller then shows the
        /// master.
        /// </summary>
        private async Task<bool> ShowRecurringAppointmentOccurrenceOrExceptionAsync(dynamic recurringAppointment, DateTime startDate)
        {
            dynamic pattern = null;
            dynamic item = null;
            try
            {
                try
                {
                    pattern = recurringAppointment.GetRecurrencePattern();
                    if (pattern.Occurrences == 0)
                    {
                        Logger.Error("Recurrence pattern is empty.");
                        return false;
                    }
                }
                catch (System.Exception ex)
                {
                    Logger.Error($"Failed to get recurrence pattern. {ex}");
                    return false;
                }

                // A null result falls back to a search through the pattern's exceptions for one
                // starting at the same time.
                item = pattern.GetOccurrence(startDate);

                if (null == item && !TryGetRecurringAppointmentException(pattern, startDate, out item)) return false;

                var result = await Platform.Current.ShowQuestionDialog("Recurring Appointment - " + Description,
                "This appointment is one in a series." + Environment.NewLine +
                "Do you want to open the entire series?" + Environment.NewLine +
                "Choose 'No' to open just this one.",
                DialogStyle.YesNoCancel).ConfigureAwait(true);

                // Yes opens the master and No opens the single item. Cancel opens nothing but
                // still returns true.
                if (DialogResult.Yes == result)
                {
                    recurringAppointment.Display(false);
                }
                else if (DialogResult.No == result)
                {
                    item.Display(false);
                }
                return true;
            }
            finally
            {
                //Because we used dynamic none of Com object references gets released, so let's explicitly delete them here..
                pattern = null;
                item = null;
            }
        }

        /// <summary>
        /// Walks the pattern's exceptions as a 1-based collection, from 1 to Count inclusive, and
        /// returns the first whose item Start equals startDate exactly. On no match the out value
        /// is null.
        /// </summary>
        private bool TryGetRecurringAppointmentException(dynamic pattern, DateTime startDate, out dynamic exceptionItem)
        {
            exceptionItem = null;
            dynamic exceptions = null, excp = null;
            try
            {
                exceptions = pattern.Exceptions;
                for (int i = 1; exceptions.Count >= i; i++)
                {
                    excp = exceptions[i];
                    exceptionItem = excp.Item;
                    Logger.Trace($"Appointment exception {i} StartDateTime = {excp.StartDateTime}, Item.Start = {exceptionItem?.Start}.");
                    if (exceptionItem != null && exceptionItem.Start == startDate)
                    {
                        return true;
                    }
                    // Both references are reset before the next pass so that a rejected candidate
                    // is never left in the out parameter.
                    excp = null;
                    exceptionItem = null;
                }
                return false;
            }
            finally
            {
                exceptions = null;
                excp = null;
                //Because we used dynamic none of Com object references gets released, so let's explicitly delete them here..
            }
        }


        /// <summary>
        /// Returns an empty result when no email address is given. Otherwise every requested folder
        /// is queried and the combined list is paged in memory, with records kept in folder order
        /// and not re-sorted.
        /// </summary>
        public Task<AddinRecord[]> GetRelatedDataBySearchParameters(RelatedSearchParameters search, RelatedDataRecordType[] relatedDataTypes)
        {
            if (relatedDataTypes == null || relatedDataTypes.Length == 0) throw new ArgumentException("No related data type requested", nameof(relatedDataTypes));
            if (search == null) throw new ArgumentNullException(nameof(search));

            if (string.IsNullOrEmpty(search.EmailAddress))
            {
                Logger.Trace("Not searching for related data, no email address specified.");
                return Task.FromResult(Array.Empty<AddinRecord>());
            }

            //Paging info get fiddled with, but we have to get all records from all related data folders anyway, since we can't order them like we want
            int offset = search.Offset;
            int limit = search.Count;
            // These writes change the caller's object: afterwards Offset is 0 and Count is
            // whatever budget remains. For example, Offset 10 and Count 5 ask the folders for up
            // to 15 records, then skip 10 and take 5.
            search.Offset = 0;
            search.Count = limit + offset;

            var allRelatedDataRecords = new List<RelatedDataRecord>(search.Count);
            foreach (var t in relatedDataTypes)
            {
                var relatedDataRecords = GetRelatedDataRecords(t, search, null);
                allRelatedDataRecords.AddRange(relatedDataRecords);
                // There is no early exit here, so later folders are still queried with the
                // remaining count even after it reaches zero.
                search.Count -= relatedDataRecords.Length;
            }
            return Task.FromResult(allRelatedDataRecords.Skip(offset).Take(limit).Cast<AddinRecord>().ToArray());
        }

        private RelatedDataRecord[] GetRelatedDataRecords(RelatedDataRecordType relatedDataType, RelatedSearchParameters conditions, string parentRecordId)
        {
            (string folderType, string folderId) = GetFolderTypeAndId(relatedDataType);
            // Appointment folders are filtered by the parent record id and the email address.
            // Every other folder type is handled as a mail folder. Each record's property bag is
            // built by reflection over all public properties of the returned item.
            if ("IPM.Appointment".Equals(folderType)) return Session.GetRelatedAppointments(folderId, parentRecordId, conditions.EmailAddress, conditions.StartDate, conditions.EndDate, conditions.Count)
                    .Select(oa => new RelatedDataRecord(relatedDataType, oa.Id, ImageSet.FromResourcesOfCallingAssembly("OutlookAppointment"),
                    oa.UtcStart, oa.Subject, oa.Body, oa.GetType().GetProperties().ToDictionary(pi => pi.Name, pi => pi.GetValue(oa)))).ToArray();
            // An empty address can reach this point from GetRelatedData when the contact has no
            // email.
            if (string.IsNullOrEmpty(conditions.EmailAddress))
            {
                Logger.Trace($"Skipping folder '{relatedDataType.Name}' because cannot filter mail items by recipient id and no email address was specified.");
                return Array.Empty<RelatedDataRecord>();
            }

            // A mail record's date is SentOn for sent mail and ReceivedTime otherwise, and its
            // title is the conversation topic.
            return Session.GetRelatedMailItems(folderId, conditions.EmailAddress, conditions.StartDate, conditions.EndDate, conditions.Count)
                  .Select(omi => new RelatedDataRecord(relatedDataType, omi.EntryID, ImageSet.FromResourcesOfCallingAssembly("OutlookMail"),
                  omi.Sent ? omi.SentOn : omi.ReceivedTime, omi.ConversationTopic, omi.Body, omi.GetType().GetProperties().ToDictionary(pi => pi.Name, pi => pi.GetValue(omi)))).ToArray();
        }

        /// <summary>
        /// The Id must contain a '#', as the ids built in Load do; without one, IndexOf returns -1
        /// and Substring throws ArgumentOutOfRangeException.
        /// </summary>
        private static (string folderType, string folderId) GetFolderTypeAndId(RelatedDataRecordType relatedDataRecordType)
        {
            int indexOf = relatedDataRecordType.Id.IndexOf('#');
            return (relatedDataRecordType.Id.Substring(0, indexOf), relatedDataRecordType.Id.Substring(indexOf + 1));
        }

        /// <summary>
        /// Searches a fixed window from one month before to one month after the current UTC time.
        /// It stops early once the budget is used up; for example, with offset 0 and limit 20, a
        /// first folder that returns 20 records ends the loop.
        /// </summary>
        public Task<AddinRecord[]> GetRelatedData(AddinRecord record, RelatedDataRecordType[] relatedDataTypes, int offset, int limit)
        {
            if (record == null) throw new ArgumentNullException(nameof(record));
            if (!(record is AddressBookRecord ar)) throw new NotSupportedException("Cannot get related data for " + record.GetType().Name);
            if (relatedDataTypes == null || relatedDataTypes.Length == 0) throw new ArgumentException("No related data type requested", nameof(relatedDataTypes));

            //Paging info get fiddled with, but we have to get all records from all related data folders anyway, since we can't order them like we want
            var conditions = new RelatedSearchParameters { EmailAddress = ar.Email, Count = limit + offset, StartDate = DateTime.UtcNow.AddMonths(-1), EndDate = DateTime.UtcNow.AddMonths(1) };
            var allRelatedDataRecords = new List<RelatedDataRecord>(offset + limit);
            foreach (var t in relatedDataTypes)
            {
                var relatedDataRecords = GetRelatedDataRecords(t, conditions, record.Id);
                allRelatedDataRecords.AddRange(relatedDataRecords);
                conditions.Count -= relatedDataRecords.Length;
                if (1 > conditions.Count) break;
            }
            return Task.FromResult(allRelatedDataRecords.Skip(offset).Take(limit).Cast<AddinRecord>().ToArray());
        }

        #region IDisposable Support

        /// <summary>
        /// The standard dispose pattern: both sessions are disposed at most once. With disposing
        /// false nothing is released, and the class defines no finalizer.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    Session?.Dispose();
                    _configSession?.Dispose();
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
