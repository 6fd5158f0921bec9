using CrmAddin.NetSuite.SuiteTalk;
using System.Linq;

namespace CrmAddin.NetSuite
{
	internal static class SuiteTalkExtensions
	{
		internal static string FirstString(this SearchColumnStringField[] field)
		{
			// Skips null entries and empty strings; returns null when the array is null or holds
			// no non-empty value.
			return field?.FirstOrDefault(f => !string.IsNullOrEmpty(f?.searchValue))?.searchValue;
		}

		internal static string FirstRefId(this SearchColumnSelectField[] field)
		{
			//search field would always return search value...
			//but the one that we need could have a different type (say, record ref to allow many)
			return field?.FirstOrDefault()?.searchValue?.internalId;
		}

		internal static string FirstEnumString(this SearchColumnEnumSelectField[] field)
		{
			return field?.FirstOrDefault()?.searchValue;
		}

		internal static bool FirstBool(this SearchColumnBooleanField[] field)
		{
			// Only entries with searchValueSpecified set count, so an unset false is not read as
			// false; no match yields false.
			return field?.FirstOrDefault(f => f?.searchValueSpecified == true)?.searchValue ?? false;
		}
	}
}
