/*
 * Equality comparer that treats two address book records as equal when their Id values are equal,
 * hashing by Id to match; one shared static instance serves all callers.
 */
using System.Collections.Generic;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.Common
{
	public class AddressBookRecordIdComparer : IEqualityComparer<AddressBookRecord>
	{
		public static readonly AddressBookRecordIdComparer Instance = new AddressBookRecordIdComparer();

		private AddressBookRecordIdComparer() { }

		public bool Equals(AddressBookRecord p1, AddressBookRecord p2) { return p1.Id == p2.Id; }

		public int GetHashCode(AddressBookRecord p) { return p.Id.GetHashCode(); }
	}
}
