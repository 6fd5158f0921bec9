/*
 * Serves a fixed set of in-memory sample contacts, related emails, tickets, orders and
 * appointments through the CRM add-in feature interfaces, so a host can exercise search, related
 * data, actions and calendar lookups without a real CRM. The constructor builds every record once,
 * timestamps them relative to the current US Eastern time, and ties each related record to its
 * contact by an id prefix such as "101-". Search and related-data calls filter those arrays.
 * Action calls open httpbin.org URLs in the browser through Platform.Current. Save and Delete
 * throw instead of persisting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Misc;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Mock
{
    /// <summary>
    /// The attribute and the Description override both read the AddinDescription constant, so the
    /// two texts cannot drift apart.
    /// </summary>
    [CrmAddinDescription(Description = AddinDescription)]
    public class MockCrmAddin1 : MockCrmAddin, ISearchFeature, ICursorFeature, IAppointmentFeature, IActivityActionFeature, IActionFeature, IDisposable, IModifyFeature, IRelatedDataFeature
    {
        /// <summary>
        /// Held in a const because attribute arguments must be compile-time constants.
        /// </summary>
        private const string AddinDescription = "Mock addin #1 residential";

        /// <summary>
        /// Returns the same text that the class attribute carries.
        /// </summary>
        public override string Description => AddinDescription;

        /// <summary>
        /// Every sample contact belongs to the first record type. Search and GetRelatedData read
        /// this array, and nothing replaces it after construction.
        /// </summary>
        private readonly AddressBookRecord[] _addressBookRecords;
        /// <summary>
        /// Each id starts with the owning contact's id and a hyphen. GetRelatedData relies on that
        /// prefix to find a contact's emails.
        /// </summary>
        private readonly RelatedDataRecord[] _emails;
        /// <summary>
        /// The ids "101-Ticket1" and "103-Ticket1" attach one ticket each to contacts 101 and 103.
        /// </summary>
        private readonly RelatedDataRecord[] _tickets;
        /// <summary>
        /// All four orders use the "101-" prefix, so only contact 101 has orders.
        /// </summary>
        private readonly RelatedDataRecord[] _orders;
        /// <summary>
        /// GetAppointments filters these by start time only.
        /// </summary>
        private readonly AppointmentRecord[] _appointments;
        /// <summary>
        /// Kept in fields so the sample records and GetRelatedData can use the same instances
        /// listed under the first record type.
        /// </summary>
        private readonly RelatedDataRecordType _relatedEmails;
        private readonly RelatedDataRecordType _relatedTickets;
        private readonly RelatedDataRecordType _relatedOrders;

        /// <summary>
        /// Builds the record types first, because every sample record takes its type in its
        /// constructor. The id is passed to the base class, and the Id it exposes is then embedded
        /// in some contact names and notes.
        /// </summary>
        public MockCrmAddin1(string id) : base(id)
        {
            // These three types have the Child kind. A fourth type, of kind Activity, is created
            // inline below.
            _relatedEmails  = new RelatedDataRecordType(this, "#Mock_Emails", "Emails", RelatedDataKind.Child);
            _relatedOrders  = new RelatedDataRecordType(this, "#Mock_Orders", "Orders", RelatedDataKind.Child);
            _relatedTickets = new RelatedDataRecordType(this, "#Mock_Tickets", "Tickets", RelatedDataKind.Child);

            // The first type lists all four related-data types. Its Activity entry reuses the id
            // "#Mock_Id1", and GetRelatedData checks for that id to return other contacts instead
            // of child records. The "MockCase" type has no related types.
            RecordTypes = new[]
            {
                new AddressBookRecordType(this, "#Mock_Id1", "Mock 1", false, false, new[]
                {
                    _relatedEmails,
                    _relatedTickets,
                    _relatedOrders,
                    new RelatedDataRecordType(this, "#Mock_Id1", "Mock 1 Contacts", RelatedDataKind.Activity)
                }, true),
                new AddressBookRecordType(this, "MockCase", "Case", true, true, null, false)
            };

            // RecordTypes.First() is the "#Mock_Id1" residential type, because of the order of the
            // array above.
            var type1 = RecordTypes.First();

            // Several contacts share one Phone value: 103 and 104 use "0800223344", 105 and 106
            // use "0800443322", QA02 to QA06 use "01400223123", QA07 to QA11 use "01400223124",
            // and AKA2 and AKA3 use "01536200102". Contacts 104 and 106 also have the same name
            // and email but different phones. The QA and AKA contacts have no Picture field.
            _addressBookRecords = new[]
            {
                new AddressBookRecord(type1, "101", new[]
                {
                    new AddressBookField(AddressBookFieldDescriptor.ContactName, $"Peter Hollins From {Id}"),
                    new AddressBookField(AddressBookFieldDescriptor.CompanyName, $"Galnotec From {Id} Ltd."),
                    new AddressBookField(AddressBookFieldDescriptor.Building, "66"),
                    new AddressBookField(AddressBookFieldDescriptor.Street, "Orchard place"),
                    new AddressBookField(AddressBookFieldDescriptor.City, "Peterborough"),
                    new AddressBookField(AddressBookFieldDescriptor.Website, "http://google.com"),
                    new AddressBookField(AddressBookFieldDescriptor.Email, "abc@def.com"),
                    new AddressBookField(AddressBookFieldDescriptor.Phone, "+44800600006"),
                    new AddressBookField(AddressBookFieldDescriptor.Phone, "0800500005"),
                    new AddressBookField(AddressBookFieldDescriptor.Notes, $"Notes from PH in {Id}."),
                    new AddressBookField(AddressBookFieldDescriptor.Picture, GetRandomThumbnail())
                }),
                new AddressBookRecord(type1, "102", new[]
                {
                    new AddressBookField(AddressBookFieldDescriptor.ContactName, $"Sam Turner From {Id}"),
                    new AddressBookField(AddressBookFieldDescriptor.CompanyName, $"Galnotec From {Id} Ltd."),
                    new AddressBookField(AddressBookFieldDescriptor.Building, "Elm House"),
                    new AddressBookField(AddressBookFieldDescriptor.Street, "Station way"),
                    new AddressBookField(AddressBookFieldDescriptor.City, "Peterborough"),
                    new AddressBookField(AddressBookFieldDescriptor.Website, "http://galnotec.com"),
                    new AddressBookField(AddressBookFieldDescriptor.Email, "sam@galnotec.com"),
                    new AddressBookField(AddressBookFieldDescriptor.Phone, "07700900123"),
                    new AddressBookField(AddressBookFieldDescriptor.Phone, "01632960123"),
                    new AddressBookField(AddressBookFieldDescriptor.Notes, $"Notes from ST in {Id}."),
                    new AddressBookField(AddressBookFieldDescriptor.Picture, GetRandomThumbnail())
                }),
                new AddressBookRecord(type1, "103", new[]
                {
                    new AddressBookField(AddressBookFieldDescriptor.FirstName, "John"),
                    new AddressBookField(AddressBookFieldDescriptor.LastName, "Smith"),
                    new AddressBookField(AddressBookFieldDescriptor.Email, "john_smith@yahoo.com"),
                    new AddressBookField(AddressBookFieldDescriptor.Phone, "0800223344"),
                    new AddressBookField(AddressBookFieldDescriptor.Picture, GetRandomThumbnail())
                }),
                new AddressBookRecord(type1, "104", new[]
                {
                    new AddressBookField(AddressBookFieldDescriptor.FirstName, "Debbie"),
                    new AddressBookField(AddressBookFieldDescriptor.LastName, "Smith"),
                    new AddressBookField(AddressBookFieldDescriptor.Email, "debbie_smith@yahoo.com"),
                    new AddressBookField(AddressBookFieldDescriptor.Phone, "0800223344"),
                    new AddressBookField(AddressBookFieldDescriptor.Picture, GetRandomThumbnail())
                }),
                new AddressBookRecord(type1, "105", new[]
                {
                    new AddressBookField(AddressBookFieldDescriptor.FirstName, "Joe"),
                    new AddressBookField(AddressBookFieldDescriptor.LastName, "Bloggs"),
                    new AddressBookField(AddressBookFieldDescriptor.Email, "joe_bloggs@yahoo.com"),
                    new AddressBookField(AddressBookFieldDescriptor.Phone, "0800443322"),
                    new AddressBookField(AddressBookFieldDescriptor.Picture, GetRandomThumbnail())
                }),
                new AddressBookRecord(type1, "106", new[]
                {
                    new AddressBookField(AddressBookFieldDescriptor.FirstName, "Debbie"),
                    new AddressBookField(AddressBookFieldDescriptor.LastName, "Smith"),
                    new AddressBookField(AddressBookFieldDescriptor.Email, "debbie_smith@yahoo.com"),
                    new AddressBookField(AddressBookFieldDescriptor.Phone, "0800443322"),
                    new AddressBookField(AddressBookFieldDescriptor.Picture, GetRandomThumbnail())
                }),

                new AddressBookRecord(type1, "QA01", new[]
                {
                    new AddressBookField(AddressBookFieldDescriptor.FirstName, "QA01"),
                    new AddressBookField(AddressBookFieldDescriptor.LastName, "Individual"),
                    new AddressBookField(AddressBookFieldDescriptor.Phone, "01400223122")
                }),

                new AddressBookRecord(type1, "QA02", new[]
                {
                    new AddressBookField(AddressBookFieldDescriptor.FirstName, "QA02"),
                    new AddressBookField(AddressBookFieldDescriptor.LastName, "Family"),
                    new AddressBookField(AddressBookFieldDescriptor.Phone, "01400223123")
                }),
                new AddressBookRecord(type1, "QA03", new[]
                {
                    new AddressBookField(AddressBookFieldDescriptor.FirstName, "QA03"),
                    new AddressBookField(AddressBookFieldDescriptor.LastName, "Family"),
                    new AddressBookField(AddressBookFieldDescriptor.Phone, "01400223123")
                }),
                new AddressBookRecord(type1, "QA04", new[]
                {
                    new AddressBookField(AddressBookFieldDescriptor.FirstName, "QA04"),
                    new AddressBookField(AddressBookFieldDescriptor.LastName, "Family"),
                    new AddressBookField(AddressBookFieldDescriptor.Phone, "01400223123")
                }),
                new AddressBookRecord(type1, "QA05", new[]
                {
                    new AddressBookField(AddressBookFieldDescriptor.FirstName, "QA05"),
                    new AddressBookField(AddressBookFieldDescriptor.LastName, "Family"),
                    new AddressBookField(AddressBookFieldDescriptor.Phone, "01400223123")
                }),
                new AddressBookRecord(type1, "QA06", new[]
                {
                    new AddressBookField(AddressBookFieldDescriptor.FirstName, "QA06"),
                    new AddressBookField(AddressBookFieldDescriptor.LastName, "Family"),
                    new AddressBookField(AddressBookFieldDescriptor.Phone, "01400223123")
                }),

                new AddressBookRecord(type1, "QA07", new[]
                {
                    new AddressBookField(AddressBookFieldDescriptor.FirstName, "QA07"),
                    new AddressBookField(AddressBookFieldDescriptor.LastName, "Shared1"),
                    new AddressBookField(AddressBookFieldDescriptor.Phone, "01400223124")
                }),
                new AddressBookRecord(type1, "QA08", new[]
                {
                    new AddressBookField(AddressBookFieldDescriptor.FirstName, "QA08"),
                    new AddressBookField(AddressBookFieldDescriptor.LastName, "Shared2"),
                    new AddressBookField(AddressBookFieldDescriptor.Phone, "01400223124")
                }),
                new AddressBookRecord(type1, "QA09", new[]
                {
                    new AddressBookField(AddressBookFieldDescriptor.FirstName, "QA09"),
                    new AddressBookField(AddressBookFieldDescriptor.LastName, "Shared3"),
                    new AddressBookField(AddressBookFieldDescriptor.Phone, "01400223124")
                }),
                new AddressBookRecord(type1, "QA10", new[]
                {
                    new AddressBookField(AddressBookFieldDescriptor.FirstName, "QA10"),
                    new AddressBookField(AddressBookFieldDescriptor.LastName, "Shared4"),
                    new AddressBookField(AddressBookFieldDescriptor.Phone, "01400223124")
                }),

                new AddressBookRecord(type1, "QA11", new[]
                {
                    new AddressBookField(AddressBookFieldDescriptor.FirstName, "QA11"),
                    new AddressBookField(AddressBookFieldDescriptor.LastName, "Shared5"),
                    new AddressBookField(AddressBookFieldDescriptor.Phone, "01400223124")
                }),

                new AddressBookRecord(type1, "AKA1", new[]
                {
                    new AddressBookField(AddressBookFieldDescriptor.FirstName, "John"),
                    new AddressBookField(AddressBookFieldDescriptor.LastName, "Briggs"),
                    new AddressBookField(AddressBookFieldDescriptor.CompanyName, "Acme Ltd"),
                    new AddressBookField(AddressBookFieldDescriptor.Phone, "01536200101"),
                }),
                new AddressBookRecord(type1, "AKA2", new[]
                {
                    new AddressBookField(AddressBookFieldDescriptor.FirstName, "Johnny"),
                    new AddressBookField(AddressBookFieldDescriptor.LastName, "Briggs"),
                    new AddressBookField(AddressBookFieldDescriptor.CompanyName, "Acme Ltd"),
                    new AddressBookField(AddressBookFieldDescriptor.Phone, "01536200102"),
                }),
                new AddressBookRecord(type1, "AKA3", new[]
                {
                    new AddressBookField(AddressBookFieldDescriptor.FirstName, "J"),
                    new AddressBookField(AddressBookFieldDescriptor.LastName, "Briggs"),
                    new AddressBookField(AddressBookFieldDescriptor.CompanyName, "Acme Ltd"),
                    new AddressBookField(AddressBookFieldDescriptor.Phone, "01536200102"),
                })
              };

            // Windows names the zone "Eastern Standard Time" and other systems use the IANA id
            // "America/New_York". FindSystemTimeZoneById throws if the host has neither.
            var easternTime = TimeZoneInfo.FindSystemTimeZoneById(Environment.OSVersion.Platform == PlatformID.Win32NT ? "Eastern Standard Time" : "America/New_York");
            // Taking .DateTime drops the offset and leaves a DateTime of Unspecified kind holding
            // Eastern wall-clock time. Every sample timestamp below is derived from this value.
            var now         = TimeZoneInfo.ConvertTime(DateTimeOffset.UtcNow, easternTime).DateTime;

            // Each email is dated now plus an AlwaysRandom.Next(-5_000, -20) minute offset. That
            // puts it in the past, at most 5,000 minutes (about 3.5 days) back, so the order
            // differs between runs.
            _emails = new[]
            {
                new RelatedDataRecord(_relatedEmails, "101-Email1", ImageSet.FromResourcesOfCallingAssembly("UnreadEmail"), now.AddMinutes(AlwaysRandom.Next(-5_000, -20)), "Fwd: Funny cat video", "Hey Peter here's our latest cat video for you to enjoy! This is a very long text which is supposed to be ellipsized. Don't know how to spell this properly, Resharper underlines it.", new Dictionary<string, object> { { "Priority", "Urgent" }, { "Read", "No" } }),
                new RelatedDataRecord(_relatedEmails, "101-Email2", ImageSet.FromResourcesOfCallingAssembly("ReadEmail"),   now.AddMinutes(AlwaysRandom.Next(-5_000, -20)), "Sales enquiry",          "I hope this email finds you well. I am reaching out to test some functionality in our code, and I require a substantial dummy text for this purpose. Below, you will find a lengthy passage of Lorem Ipsum text generated for testing purposes:\r\n\r\nLorem ipsum dolor sit amet, consectetur adipiscing elit. Fusce quis metus ac libero feugiat consectetur. Sed vel neque fermentum, aliquet libero caltetix, volutpat dui. Ut ut nisl ipsum. Proin convallis, elit sed eleifend euismod, est sapien dictum ex, vel cursus mi dolor non mauris. Donec sit amet ex ac justo tempus blandit. Nam rhoncus placerat ipsum caltetix consectetur. Integer eleifend nisi eget eleifend ullamcorper. Duis feugiat vestibulum ex non dapibus. Pellentesque habitant morbi tristique senectus et netus et malesuada fames ac turpis egestas. Quisque dignissim, urna vel viverra varius, nulla leo tristique ipsum, sit amet ultrices odio ante ut odio. Nulla facilisi. Integer posuere est quis metus condimentum, ac tempus tellus consequat. Cras eget sollicitudin metus. Pellentesque habitant morbi tristique senectus et netus et malesuada fames ac turpis egestas.",                                                     new Dictionary<string, object> { { "Priority", "Normal" }, { "Read", "Yes" } }),
            };

            // The ticket ids tie the first ticket to contact 101 and the second to contact 103.
            _tickets = new[]
            {
                new RelatedDataRecord(_relatedTickets, "101-Ticket1", ImageSet.FromResourcesOfCallingAssembly("Ticket"), now.AddMinutes(AlwaysRandom.Next(-5_000, -20)), "PC LOAD LETTER error",    "My printer paper has jammed again! This is the fifteenth time",          new Dictionary<string, object> { { "Status", "Closed: WONTFIX" } }),
                new RelatedDataRecord(_relatedTickets, "103-Ticket1", ImageSet.FromResourcesOfCallingAssembly("Ticket"), now.AddMinutes(AlwaysRandom.Next(-5_000, -20)), "Internet teapot hacked",   "My teapot has been hacked again, it is asking me to pay 10 bitcoins",   new Dictionary<string, object> { { "Status", "Open" } }),
            };

            // Order3 is dated at midnight seven days back, because .Date strips the time. Order4
            // keeps the current time of day twenty days back. This gives one date-only and one
            // full timestamp.
            _orders = new[]
            {
                new RelatedDataRecord(_relatedOrders, "101-Order1", ImageSet.FromResourcesOfCallingAssembly("Order"), now.AddMinutes(AlwaysRandom.Next(-5_000, -20)), "20,000x bricks",                    "20,000 Class B red expanded clay aggregate bricks, 65mm x 100", new Dictionary<string, object> { { "Status", "Shipped" } }),
                new RelatedDataRecord(_relatedOrders, "101-Order2", ImageSet.FromResourcesOfCallingAssembly("Order"), now.AddMinutes(AlwaysRandom.Next(-5_000, -20)), "Beige 10\" lampshade",          "Traditional 10\" beige lampshade suitable for table lamp or not suitable, who knows", new Dictionary<string, object> { { "Status", "Returned" } }),
                new RelatedDataRecord(_relatedOrders, "101-Order3", ImageSet.FromResourcesOfCallingAssembly("Order"), now.AddDays(-7).Date,                          "No specific time order;No specific time order;No specific time order;No specific time order;",  "Just to test if label is stretched, stretched, stretched, stretched and stretched", new Dictionary<string, object> { { "Status", "Returned" } }),
                new RelatedDataRecord(_relatedOrders, "101-Order4", ImageSet.FromResourcesOfCallingAssembly("Order"), now.AddDays(-20),                          "No specific time order;No specific time order;No specific time order;No specific time order;",  "Just to test if label is stretched, stretched, stretched, stretched and stretched", new Dictionary<string, object> { { "Status", "Returned" } }),
            };

            // Appointment 201 starts now and lasts 8 hours. Appointment 202 runs from midnight
            // tomorrow to midnight the day after, a full day. Appointment 203 starts exactly a
            // week from now and lasts 1 hour.
            _appointments = new[]
            {
                new AppointmentRecord(this, "201") { Start = now, End = now.AddHours(8),          Subject = "Eight hours long",         Availability = AvailabilityState.Busy },
                new AppointmentRecord(this, "202") { Start = now.AddDays(1).Date, End = now.AddDays(2).Date, Subject = "Tomorrow's appointment", Availability = AvailabilityState.Away },
                new AppointmentRecord(this, "203") { Start = now.AddDays(7),      End = now.AddDays(7).AddHours(1),  Subject = "Short meeting next week", Availability = AvailabilityState.WorkingElsewhere },
            };
        }

        /// <summary>
        /// The method logs the call and returns a completed task; the storage argument is not read.
        /// </summary>
        public override Task Load(IKeyValueStorage storage)
        {
            Logger.Info();
            return Task.CompletedTask;
        }

        /// <summary>
        /// Like Load, it logs the call and completes at once.
        /// </summary>
        public override Task Unload()
        {
            Logger.Info();
            return Task.CompletedTask;
        }

        /// <summary>
        /// Logs the parameters synchronously, then does the work on the thread pool.
        /// </summary>
        public Task<AddressBookRecord[]> Search(SearchParameters searchParameters)
        {
            Logger.Trace($"{nameof(searchParameters)}: {searchParameters}");

            return Task.Run(async () =>
            {
                // The one-second delay runs before the filter, so every search completes no sooner
                // than one second after the call. The matching itself is done by the Search
                // extension over the fixed contact array.
                await Task.Delay(1000);
                return _addressBookRecords.Search(searchParameters);
            });
        }

        /// <summary>
        /// An appointment is returned only when its Start lies within start to end inclusive; End
        /// is not tested. For example, appointment 201, which started at now, is excluded by a
        /// window beginning one hour later, even though it is still running.
        /// </summary>
        public Task<AppointmentRecord[]> GetAppointments(DateTimeOffset start, DateTimeOffset end)
        {
            Logger.Trace($"{nameof(start)}: {start} {nameof(end)}:{end}");

            return Task.Run(() => _appointments.Where(a => a.Start >= start && a.Start <= end).ToArray());
        }

        #region IDisposable

        /// <summary>
        /// Set by the first Dispose call. A repeated call finds the flag already set and does
        /// nothing more.
        /// </summary>
        private bool isDisposed;

        /// <summary>
        /// Only flips isDisposed. The class holds no handles, and the disposing argument does not
        /// change what happens.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!isDisposed)
            {
                isDisposed = true;
            }
        }

        /// <summary>
        /// Delegates to Dispose(true).
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        } 

        #endregion

        public Task ShowRecord(AddinRecord addinRecord)
        {
            Logger.Trace($"{nameof(addinRecord)}: {addinRecord}");
            var url = "http://httpbin.org/anything/" + addinRecord.Id;
            Platform.Current.OpenUrlInBrowser(url);
            return Task.CompletedTask;
        }

        /// <summary>
        /// The actions offered depend on the argument: a fixed "Create a ticket" action when the
        /// record is null, two actions for a contact, and one for a related record. Any other
        /// record type gets an empty array.
        /// </summary>
        public AddinAction[] GetActions(AddinRecord addinRecord)
        {
            Logger.Trace($"{nameof(addinRecord)}: {addinRecord}");

            // With no record selected, the action carries a null record and the name
            // "CreateTicketOrSomething". DoAction does nothing for that name.
            if (addinRecord == null)
                return new []
                {
                    new AddinAction(null, "CreateTicketOrSomething", AddinActionKind.Default) { DisplayText = "Create a ticket", ImageSet = ImageSet.FromResourcesOfCallingAssembly("MockCrmAddinAction2")}
                };

            // The contact's "ShowRecord" action carries the same URL that ShowRecord builds, with
            // "X" standing in for a null Id. The second action uses the shared CreatePhoneActivity
            // name with the CallAction kind.
            if (addinRecord is AddressBookRecord)
                return new[]
                {
                    new AddinAction(addinRecord, "ShowRecord", AddinActionKind.Default, "http://httpbin.org/anything/" + (addinRecord.Id ?? "X")) { DisplayText = "Show Contact", ImageSet = ImageSet.FromResourcesOfCallingAssembly("MockCrmAddin1") },
                    new AddinAction(addinRecord, AddinAction.CommonActions.CreatePhoneActivity, AddinActionKind.CallAction) { DisplayText = "Create call activity" }
                };

            // The label and icon come from the related record. For "101-Order1" the display text
            // is "Show Orders", taken from its type's name, and the icon is the order image.
            if (addinRecord is RelatedDataRecord r)
                return new[]
                {
                    new AddinAction(addinRecord, "ShowRecord", AddinActionKind.Default, "http://httpbin.org/anything/" + (addinRecord.Id ?? "X")) { DisplayText = $"Show {r.Type.Name}", ImageSet = r.Icon }
                };

            return Array.Empty<AddinAction>();
        }

        /// <summary>
        /// Only the "ShowRecord" action name is handled; every other action completes without
        /// effect. The task from ShowRecord is not awaited, but ShowRecord opens the browser
        /// synchronously before returning.
        /// </summary>
        public Task DoAction(AddinAction addinAction)
        {
            Logger.Trace($"{nameof(addinAction)}: {addinAction}");

            if ("ShowRecord" == addinAction.Action)
                ShowRecord(addinAction.Record);

            return Task.CompletedTask;
        }

        /// <summary>
        /// Returns a new InfiniteMockCursor bound to this add-in on every call. The parameters are
        /// only logged.
        /// </summary>
        public ICursor GetCursor(CursorParameters p)
        {
            Logger.Trace($"{nameof(p)}: {p}");
            return new InfiniteMockCursor(this);
        }

        /// <summary>
        /// Reported as a constant true.
        /// </summary>
        public bool SupportsDelta => true;

        /// <summary>
        /// Builds a blank record with a null Id for the requested type. Only the exact id
        /// "MockCase" gets the case layout; any other typeId, including one
        /// FindAddressBookRecordTypeById does not know, gets the residential layout with whatever
        /// type that lookup returned.
        /// </summary>
        public AddressBookRecord CreateEmptyRecord(string typeId)
        {
            var type = FindAddressBookRecordTypeById(typeId);

            // The case layout reuses standard descriptors under new names via ButWithName:
            // Subject, Description and Problem Type. It also adds a custom text descriptor named
            // "Priority".
            if (typeId == "MockCase")
                return new AddressBookRecord(type, null, new[]
                {
                    new AddressBookField(AddressBookFieldDescriptor.ContactName.ButWithName("Subject"), null),
                    new AddressBookField(AddressBookFieldDescriptor.Notes.ButWithName("Description"), null),
                    new AddressBookField(AddressBookFieldDescriptor.Phone, null),
                    new AddressBookField(AddressBookFieldDescriptor.Email, null),
                    new AddressBookField(new AddressBookFieldDescriptor("Priority", FieldType.Text, FieldWellKnownName.Custom, "Priority", int.MaxValue), null),
                    new AddressBookField(AddressBookFieldDescriptor.ContactType.ButWithName("Problem Type"), null),
                });

            // The residential template has the same fields, in the same order, as sample contacts
            // 101 and 102, including two Phone fields.
            return new AddressBookRecord(type, null, new[]
            {
                new AddressBookField(AddressBookFieldDescriptor.ContactName, null),
                new AddressBookField(AddressBookFieldDescriptor.CompanyName, null),
                new AddressBookField(AddressBookFieldDescriptor.Building, null),
                new AddressBookField(AddressBookFieldDescriptor.Street, null),
                new AddressBookField(AddressBookFieldDescriptor.City, null),
                new AddressBookField(AddressBookFieldDescriptor.Website, null),
                new AddressBookField(AddressBookFieldDescriptor.Email, null),
                new AddressBookField(AddressBookFieldDescriptor.Phone, null),
                new AddressBookField(AddressBookFieldDescriptor.Phone, null),
                new AddressBookField(AddressBookFieldDescriptor.Notes, null),
                new AddressBookField(AddressBookFieldDescriptor.Picture, null),
            });
        }

        /// <summary>
        /// The exception is thrown synchronously rather than returned in a faulted task, so callers
        /// see it at the call, before any await.
        /// </summary>
        public Task<AddressBookRecord> Save(AddressBookRecord addressBookRecord)
        {
            throw new NotImplementedException("For testing only");
        }

        /// <summary>
        /// Like Save, it throws at the call instead of returning a faulted task.
        /// </summary>
        public Task Delete(AddressBookRecord addressBookRecord)
        {
            throw new NotImplementedException("For testing only");
        }

        /// <summary>
        /// Results from all requested types are gathered into one flat list. Passing the same type
        /// twice repeats its records. The offset argument is not applied, and record must not be
        /// null, because its Id is read inside each filter.
        /// </summary>
        public Task<AddinRecord[]> GetRelatedData(AddinRecord record, RelatedDataRecordType[] relatedDataTypes, int offset, int count)
        {
            var result = new List<AddinRecord>();

            foreach (var relatedDataType in relatedDataTypes)
            {
                // The Activity type shares the id "#Mock_Id1", so asking for it returns every
                // contact except the one whose Id equals record.Id, with no count limit. For
                // record "101" that is the other 20 contacts.
                if (relatedDataType.Id == "#Mock_Id1")
                    result.AddRange(_addressBookRecords.Where(e => e.Id != record.Id).Cast<AddinRecord>());
                else
                    result.AddRange(
                        _emails.Where(e => e.Id.StartsWith($"{record.Id}-") && relatedDataType == e.Type).Take(count)
                               .Concat(_orders.Where(e => e.Id.StartsWith($"{record.Id}-") && relatedDataType == e.Type).Take(count))
                               .Concat(_tickets.Where(e => e.Id.StartsWith($"{record.Id}-") && relatedDataType == e.Type).Take(count))
                               .Cast<AddinRecord>());
            }

            // Task.FromResult is used because the work has already finished synchronously.
            return Task.FromResult(result.ToArray());
        }

        /// <summary>
        /// From the search parameters, only Offset and Count are used. The lookup always runs for
        /// the first sample contact, "101", whatever the search describes.
        /// </summary>
        public Task<AddinRecord[]> GetRelatedDataBySearchParameters(RelatedSearchParameters search, RelatedDataRecordType[] relatedDataTypes)
        {
            return GetRelatedData(_addressBookRecords.First(), relatedDataTypes, search.Offset, search.Count);
        }

        /// <summary>
        /// Returns a new MockConfig tied to this add-in on every call.
        /// </summary>
        public override ICrmConfiguration CreateConfiguration()
        {
            return new MockConfig(this);
        }

        /// <summary>
        /// The call argument must be a CallActivityObject. With the as cast, any other type gives
        /// null, and reading Direction then throws.
        /// </summary>
        public Task<AddinRecord> DoActivityAction(AddinAction addinAction, ActivityObject call)
        {
            var callActivityObject = call as CallActivityObject;

            // ParseQueryString("") yields an empty collection whose ToString URL-encodes names and
            // values and joins them with "&". For example, a caller dial string "+44800600006" is
            // sent as "%2b44800600006".
            var qs = HttpUtility.ParseQueryString("");
            qs["dir"] = callActivityObject.Direction.ToString();
            qs["caller"] = callActivityObject.Caller.DialString;
            qs["called"] = callActivityObject.Called.DialString;

            // The direction and both dial strings are sent as query parameters, so the browser
            // shows what the call carried.
            Platform.Current.OpenUrlInBrowser("http://httpbin.org/get?" + qs);

            // Every call returns a new ticket-type record with the same id "123" and no other
            // data.
            return Task.FromResult<AddinRecord>(new RelatedDataRecord(_relatedTickets, "123"));
        }
    }
}
