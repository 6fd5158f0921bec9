/*
 * Produces an endless stream of made-up contact records for testing. Each MoveNext call waits 100
 * ms and then returns a single Add operation for a freshly generated record, typed with the
 * addin's first record type. The cursor never signals an end, so the caller decides when to stop.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using IXRIRIX.Common;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.CrmAddin;


namespace CrmAddin.Mock
{
	//--------------------------------------------------------------------------
	class InfiniteMockCursor : ICursor
	{
		private readonly MockCrmAddin _addin;
		private string _lastId;
		private readonly Random _r = new Random();

		//--------------------------------------------------------------------------
		public InfiniteMockCursor(MockCrmAddin addin)
		{
			_addin = addin;
		}
		//--------------------------------------------------------------------------
		public async Task<CursorOperation[]> MoveNext(CancellationToken ct)
		{
			// The delay honours the token, so cancelling ends the wait with an exception instead
			// of a record.
			await Task.Delay(100, ct);
			return new[]
			{
				new CursorOperation(CursorOperationType.Add, CreateRecord())
			};
		}
		//------------------------------------------------------------------------------
		private AddressBookRecord CreateRecord(string id = null)
		{
			// When no id is passed, a new GUID in "N" form (32 hex digits, no hyphens) becomes the
			// record id and is remembered in _lastId.
			string id2 = id ?? Guid.NewGuid().ToString("N");
			if (id == null) _lastId = id2;
			// First() throws if the addin exposes no record types. Both phone fields get ten
			// random digits, one with a +44 prefix and one with a leading 0, and the picture is a
			// random embedded thumbnail.
			return new AddressBookRecord(_addin.RecordTypes.First(), id2, new AddressBookField[]
			{
				new AddressBookField(AddressBookFieldDescriptor.ContactName, "John Sample From " + id),
				new AddressBookField(AddressBookFieldDescriptor.CompanyName, "Example Trading From " + id + " Ltd."),
				new AddressBookField(AddressBookFieldDescriptor.Building, "12"),
				new AddressBookField(AddressBookFieldDescriptor.Street, "Sample Street"),
				new AddressBookField(AddressBookFieldDescriptor.City, "Sampletown"),
				new AddressBookField(AddressBookFieldDescriptor.Website, "http://google.com"),
				new AddressBookField(AddressBookFieldDescriptor.Email, "abc@mail.example"),
				new AddressBookField(AddressBookFieldDescriptor.Phone, "+44"
					+ string.Join("", Enumerable
						.Range(0, 10).Select(s => _r.Next(0, 9)))),
				new AddressBookField(AddressBookFieldDescriptor.Phone, "0"
					+ string.Join("", Enumerable
						.Range(0, 10).Select(s => _r.Next(0, 9)))),
				new AddressBookField(AddressBookFieldDescriptor.Notes, "Notes from JS in " + id + "."),
				new AddressBookField(AddressBookFieldDescriptor.Picture, MockCrmAddin.GetRandomThumbnail())
				
			});
		}
	}
}
