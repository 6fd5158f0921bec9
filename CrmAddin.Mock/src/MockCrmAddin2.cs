/*
 * A mock CRM add-in that serves a fixed in-memory set of address book records for exercising
 * search, actions and cursor paging. The constructor builds one record type and five records, and
 * that array is then shared, not copied, by Search and by every cursor that GetCursor creates.
 * Search waits five seconds before filtering the array. GetActions offers one action, and DoAction
 * only logs it. RandomMockCursor returns pages of randomly typed operations over the same records,
 * with random delays, and sometimes returns null instead of a page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Storage;

namespace CrmAddin.Mock
{
    /// <summary>
    /// The attribute and the Description override both read the same constant, so both report
    /// identical text.
    /// </summary>
    [CrmAddinDescription(Description = AddinDescription)]
    public class MockCrmAddin2 : MockCrmAddin, ISearchFeature, IActionFeature, ICursorFeature
    {
        private const string AddinDescription = "Mock addin #2 for test purposes";
        /// <summary>
        /// Built once in the constructor and never reassigned. Search and each RandomMockCursor
        /// read this same array.
        /// </summary>
        private readonly AddressBookRecord[] _addressBookRecords;

        public override string Description => AddinDescription;

        public MockCrmAddin2(string id) : base(id)
        {
            // RecordTypes must be set first, because every record below is created against this
            // single record type.
            RecordTypes = new[] {new AddressBookRecordType(this, "#Mock_Id2", "Mock 2", false, false)};

            // RecordTypes holds exactly one element here, so First() returns the type just
            // created.
            var rt = RecordTypes.First();

            // Records 2101 and 2103 embed Id in their name, company and notes, so instances with
            // different ids return distinguishable data. Each of them carries two Phone fields.
            // AKA1 and AKA2 share first name, last name and company and differ only in phone. AKA3
            // has a different name and company but the same phone as AKA2 (01632960102). These
            // records give near-duplicate data for matching tests.
            _addressBookRecords = new[]
                                      {
                                          new AddressBookRecord(
                                              rt,
                                              "2101",
                                              new[]
                                                  {
                                                      new AddressBookField(
                                                          AddressBookFieldDescriptor.ContactName,
                                                          $"Sam Carter From {Id}"),
                                                      new AddressBookField(
                                                          AddressBookFieldDescriptor.CompanyName,
                                                          $"Brightfield From {Id} Ltd."),
                                                      new AddressBookField(AddressBookFieldDescriptor.Building, "12"),
                                                      new AddressBookField(
                                                          AddressBookFieldDescriptor.Street,
                                                          "Elm road"),
                                                      new AddressBookField(
                                                          AddressBookFieldDescriptor.City,
                                                          "Springfield"),
                                                      new AddressBookField(
                                                          AddressBookFieldDescriptor.Website,
                                                          "http://google.com"),
                                                      new AddressBookField(
                                                          AddressBookFieldDescriptor.Email,
                                                          "abc@def.example"),
                                                      new AddressBookField(AddressBookFieldDescriptor.Phone, "+441632960006"),
                                                      new AddressBookField(AddressBookFieldDescriptor.Phone, "01632960005"),
                                                      new AddressBookField(
                                                          AddressBookFieldDescriptor.Notes,
                                                          $"Notes from SC in {Id}."),
                                                      new AddressBookField(AddressBookFieldDescriptor.Picture, GetRandomThumbnail())
                                                  }),
                                          new AddressBookRecord(
                                              rt,
                                              "2103",
                                              new[]
                                                  {
                                                      new AddressBookField(
                                                          AddressBookFieldDescriptor.ContactName,
                                                          $"Chris Morgan From {Id}"),
                                                      new AddressBookField(
                                                          AddressBookFieldDescriptor.CompanyName,
                                                          $"Brightfield From {Id} Ltd."),
                                                      new AddressBookField(
                                                          AddressBookFieldDescriptor.Building,
                                                          "Oak House"),
                                                      new AddressBookField(AddressBookFieldDescriptor.Street, "Mill lane"),
                                                      new AddressBookField(
                                                          AddressBookFieldDescriptor.City,
                                                          "Springfield"),
                                                      new AddressBookField(
                                                          AddressBookFieldDescriptor.Website,
                                                          "http://brightfield.example"),
                                                      new AddressBookField(
                                                          AddressBookFieldDescriptor.Email,
                                                          "chris@brightfield.example"),
                                                      new AddressBookField(AddressBookFieldDescriptor.Phone, "07700900123"),
                                                      new AddressBookField(AddressBookFieldDescriptor.Phone, "01632960001"),
                                                      new AddressBookField(
                                                          AddressBookFieldDescriptor.Notes,
                                                          $"Notes from CM in {Id}."),
                                                      new AddressBookField(AddressBookFieldDescriptor.Picture, GetRandomThumbnail())
                                                  }),

                                          //copies of AKA1
                                          new AddressBookRecord(rt,
                                                                "AKA1",
                                              new []
                                                  {
                                                      new AddressBookField(AddressBookFieldDescriptor.FirstName, "Jane"),
                                                      new AddressBookField(AddressBookFieldDescriptor.LastName, "Green"),
                                                      new AddressBookField(AddressBookFieldDescriptor.CompanyName, "Acme"),
                                                      new AddressBookField(AddressBookFieldDescriptor.Phone,"01632960101")
                                                  }),
                                          new AddressBookRecord(rt,
                                                                "AKA2",
                                              new []
                                                  {
                                                      new AddressBookField(AddressBookFieldDescriptor.FirstName, "Jane"),
                                                      new AddressBookField(AddressBookFieldDescriptor.LastName, "Green"),
                                                      new AddressBookField(AddressBookFieldDescriptor.CompanyName, "Acme"),
                                                      new AddressBookField(AddressBookFieldDescriptor.Phone,"01632960102")
                                                  }),
                                          new AddressBookRecord(rt,
                                                                "AKA3",
                                              new []
                                                  {
                                                      new AddressBookField(AddressBookFieldDescriptor.FirstName, "Johnny"),
                                                      new AddressBookField(AddressBookFieldDescriptor.LastName, "Briggs"),
                                                      new AddressBookField(AddressBookFieldDescriptor.CompanyName, "Acme Ltd"),
                                                      new AddressBookField(AddressBookFieldDescriptor.Phone,"01632960102")
                                                  })
                                      };
        }

        /// <summary>
        /// Nothing is read from storage. All data comes from the constructor, so loading has no
        /// effect.
        /// </summary>
        public override Task Load(IKeyValueStorage storage)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Nothing is held that needs releasing, so unloading completes at once.
        /// </summary>
        public override Task Unload()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// The result is always produced after a fixed five-second delay, which simulates a slow
        /// backend.
        /// </summary>
        public Task<AddressBookRecord[]> Search(SearchParameters searchParameters)
        {
            // No cancellation token is passed to Task.Run or Task.Delay, so a caller cannot cut
            // the five-second wait short.
            return Task.Run(
                async () =>
                    {
                        await Task.Delay(5000);
                        // Filtering is done by the Search extension over the whole record array,
                        // using the caller's parameters unchanged.
                        return _addressBookRecords.Search(searchParameters);
                    });
        }

        /// <summary>
        /// Always returns exactly one action, whatever record is passed in. The record is only
        /// traced and attached to that action.
        /// </summary>
        public AddinAction[] GetActions(AddinRecord addinRecord)
        {
            Logger.Trace($"{nameof(addinRecord)}: {addinRecord}");
            return new[]
                       {
                           new AddinAction(addinRecord, "ShowRecord", AddinActionKind.Default)
                               {
                                   // The display text is fixed. The image set is looked up by the
                                   // resource name "MockCrmAddin2" in the calling assembly.
                                   DisplayText = $"Show Contact",
                                   ImageSet = ImageSet.FromResourcesOfCallingAssembly("MockCrmAddin2")
                               }
                       };
        }

        /// <summary>
        /// The action is only traced. Nothing else happens, and the returned task is already
        /// complete.
        /// </summary>
        public Task DoAction(AddinAction addinAction)
        {
            Logger.Trace($"{nameof(addinAction)}: {addinAction}");
            return Task.CompletedTask;
        }

        /// <summary>
        /// Each call creates a new cursor over the shared record array. The cursor keeps no
        /// position, so separate cursors behave independently apart from the shared Random.
        /// </summary>
        public ICursor GetCursor(CursorParameters p)
        {
            Logger.Trace($"{nameof(p)}: {p}");

            return new RandomMockCursor(p, _addressBookRecords);
        }

        /// <summary>
        /// Always reports delta support, which matches the cursor emitting per-record operation
        /// types instead of full snapshots.
        /// </summary>
        public bool SupportsDelta => true;
    }

    /// <summary>
    /// A cursor that ignores real change tracking. Every call to MoveNext draws a fresh random page
    /// from the start of the record array.
    /// </summary>
    internal class RandomMockCursor : ICursor
    {
        /// <summary>
        /// A single static generator shared by every cursor instance, seeded from
        /// Environment.TickCount, so sequences differ between runs.
        /// </summary>
        public static readonly Random Random = new Random(Environment.TickCount);
        private readonly CursorParameters _cursorParameters;
        private readonly AddressBookRecord[] _addressBookRecords;

        public RandomMockCursor(CursorParameters cursorParameters, AddressBookRecord[] addressBookRecords)
        {
            _cursorParameters = cursorParameters;
            _addressBookRecords = addressBookRecords;
        }

        /// <summary>
        /// One call yields one page. The total time is an initial wait of 0 to 999 ms plus 1000 to
        /// 2999 ms per returned record, and cancellation through ct ends any of these waits by
        /// throwing.
        /// </summary>
        public async Task<CursorOperation[]> MoveNext(CancellationToken ct)
        {
            await Task.Delay(Random.Next(0, 1000), ct);

            // NextDouble returns a value in [0, 1), so roughly one call in ten returns null
            // instead of a page.
            if (Random.NextDouble() > 0.9)
            {
                return null;
            }

            var results = new List<CursorOperation>();

            // All values of CursorOperationType are collected so each record gets one of them with
            // equal probability.
            var ops = Enum.GetValues(typeof(CursorOperationType)).Cast<CursorOperationType>().ToArray();
            // A negative MaxPageSize becomes one record, and zero gives an empty page. With
            // MaxPageSize 3 the page is 2101, 2103 and AKA1. Any size of 5 or more returns all
            // five records. Take always starts at the first record, so every page repeats the
            // front of the array.
            var records = _addressBookRecords.Take(_cursorParameters.MaxPageSize < 0 ? 1 : _cursorParameters.MaxPageSize);
            foreach (var r in records)
            {
                // The operation type is drawn independently for each record, so the same record
                // can appear as different operations on successive pages.
                var o = ops[Random.Next(0, ops.Length)];
                results.Add(new CursorOperation(o, r));
                // The delay comes after the record is added. A three-record page therefore spends
                // 3 to 9 seconds here, on top of the initial wait.
                await Task.Delay(Random.Next(1000, 3000), ct);
            }

            // Returns an empty array, not null, when the page size is zero.
            return results.ToArray();
        }
    }
}
