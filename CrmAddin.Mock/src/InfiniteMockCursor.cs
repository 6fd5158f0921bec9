/*
 * Produces an endless stream of synthetic address book records, one Added operation per MoveNext
 * after a cancellable 100 ms delay. Each record uses the first record type of the owning add-in,
 * random phone digits and a random embedded thumbnail.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.Mock
{
    internal class InfiniteMockCursor : ICursor
    {
        private readonly MockCrmAddin _addin;
        private readonly Random _r = new Random();
        /// <summary>
        /// Id of the most recently generated record, set only when CreateRecord makes its own id.
        /// </summary>
        private string _lastId;

        public InfiniteMockCursor(MockCrmAddin addin) => _addin = addin;

        public async Task<CursorOperation[]> MoveNext(CancellationToken ct)
        {
            // A cancelled token makes the delay throw, so no operation is produced for that call;
            // otherwise MoveNext never returns null and the stream never ends.
            await Task.Delay(100, ct);
            return new[] { new CursorOperation(IXRIRIX.Common.CursorOperationType.Added, CreateRecord()) };
        }

        private AddressBookRecord CreateRecord(string id = null)
        {
            // Without an explicit id, a new GUID in "N" format (32 hex digits, no hyphens) becomes
            // the record id.
            var idRaw = id ?? Guid.NewGuid().ToString("N");
            if (id == null)
            {
                _lastId = idRaw;
            }
            // Every record carries two Phone fields, each a fixed prefix followed by ten randomly
            // drawn digits, plus a Picture taken from MockCrmAddin's embedded thumbnails.
            return new AddressBookRecord(_addin.RecordTypes.First(), idRaw, new[]
            {
                new AddressBookField(AddressBookFieldDescriptor.ContactName, "Dalmefen Brilelor From " + id),
                new AddressBookField(AddressBookFieldDescriptor.CompanyName, "Galnotec From " + id +" Ltd."),
                new AddressBookField(AddressBookFieldDescriptor.Building, "12"),
                new AddressBookField(AddressBookFieldDescriptor.Street, "Sample Street"),
                new AddressBookField(AddressBookFieldDescriptor.City, "Exampleton"),
                new AddressBookField(AddressBookFieldDescriptor.Website, "http://google.com"),
                new AddressBookField(AddressBookFieldDescriptor.Email, "abc@def.example"),
                new AddressBookField(AddressBookFieldDescriptor.Phone, "+44" + string.Join("", Enumerable.Range(0, 10).Select(s => _r.Next(0, 9)))),
                new AddressBookField(AddressBookFieldDescriptor.Phone, "0" + string.Join("", Enumerable.Range(0, 10).Select(s => _r.Next(0, 9)))),
                new AddressBookField(AddressBookFieldDescriptor.Notes, "Notes from JS in " + id +"."),
                new AddressBookField(AddressBookFieldDescriptor.Picture, MockCrmAddin.GetRandomThumbnail()),
            });
        }
    }
}
