/*
 * Searches several record types at once, pages the combined results by offset and count, and, when
 * pictures are requested, replaces each pending image task in a record's image fields with the
 * loaded image.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Logging;

namespace CrmAddin.Common
{
	public static class SearchHelper
	{
		public static async Task AwaitPhotosAsync(AddressBookRecord abr)
		{
			foreach (var field in abr.Fields.Where(f => f.Descriptor.FieldType == FieldType.Image))
			{
				// If we already have the final cached RawImage value, move to next field.
				if (field.Value is Task<IXRIRIX.Common.Graphics.RawImage> photoTask)
				{
					IXRIRIX.Common.Graphics.RawImage photo = await photoTask.ConfigureAwait(false);

					field.Value = photo;
				}
			}
		}

		public static async Task<AddressBookRecord[]> Search(
			IEnumerable<CrmRecordType> recordTypes,
			IXRIRIX.Common.Core.SearchParameters searchParameters)
		{
			if (searchParameters == null) { return Array.Empty<AddressBookRecord>(); }

			IEnumerable<AddressBookRecord>[] recordsByType = await Task.WhenAll(
				recordTypes.Select(rt => rt.SearchAsync(searchParameters))).ConfigureAwait(false);

			// Results are joined in record-type order before paging, so with Offset 10 and Count 5
			// the page holds the 11th to 15th records of the combined list.
			var records =
				recordsByType.SelectMany(rec => rec).Skip(searchParameters.Offset).Take(searchParameters.Count);

			if (searchParameters.WithPictures)
			{
				await Task.WhenAll(records.Select(
					async abr =>
					{
						// A failed image load is logged for that record and does not fail the
						// search.
						try { await AwaitPhotosAsync(abr).ConfigureAwait(false); }
						catch (Exception e)
						{
							Logger.Error($"Failed to await photo for {abr?.Id}: {e}");
						}
					})).ConfigureAwait(false);
			}

			return records.ToArray();
		}
	}
}
