/*
 * Reads the contacts folder one page at a time and turns each contact into an Added cursor
 * operation. Each page needs two calls to the add-in: one finds the items, and one loads their
 * body and, if requested, their attachments.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Exchange.WebServices.Data;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using ItemView = Microsoft.Exchange.WebServices.Data.ItemView;

namespace CrmAddin.Exchange;

internal class ExchangeCursor : ICursor
{
	private readonly ExchangeAddin _parent;
	private readonly SearchFilter _filter;
	private readonly bool _withPictures;
	private readonly ItemView _currentView;
	private bool _isEnd;

	/// <summary>
	/// With the defaults, the first page asks for 50 items from offset 0, and the server's next
	/// offset (for example 50) moves the view for the next call.
	/// </summary>
	public ExchangeCursor(ExchangeAddin parent, int offset = 0, int count = 50, SearchFilter filter = null,
		bool withPictures = true)
	{
		_parent = parent;
		_filter = filter;
		_withPictures = withPictures;
		_currentView = new ItemView(count, offset) { PropertySet = new PropertySet(BasePropertySet.FirstClassProperties, ContactExtensions.PidTagBusinessHomePage) };
	}

	public async Task<CursorOperation[]> MoveNext(CancellationToken ct)
	{
		if (_isEnd)
		{
			return Array.Empty<CursorOperation>();
		}

		var items = await _parent.FindItemsAsync(WellKnownFolderName.Contacts, _filter, _currentView)
			.ConfigureAwait(false);
		// Once the server reports no more items, later calls return an empty array without a
		// request.
		_isEnd = !items.MoreAvailable;
		// get the next page offset
		if (items.NextPageOffset.HasValue)
		{
			_currentView.Offset = items.NextPageOffset.Value;
		}

		if (items.Any())
		{
			// The second load adds the body, and for pictures the attachments, which the find call
			// did not fetch.
			var ps = new PropertySet(BasePropertySet.FirstClassProperties, ContactExtensions.PidTagBusinessHomePage) { ItemSchema.Body, ItemSchema.TextBody };
			if (_withPictures)
			{
				ps.Add(ItemSchema.HasAttachments);
				ps.Add(ItemSchema.Attachments);
			}

			await _parent.LoadPropertiesForItemsAsync(items, ps).ConfigureAwait(false);
		}

		// Converts all contacts of the page concurrently and keeps them in page order.
		return await Task.WhenAll(items.Cast<Contact>().Select(async s =>
		{
			var record = await ExchangeAddin.CreateAddressBookRecordFrom(s, _parent.ContactRecordType);
			return new CursorOperation(CursorOperationType.Added, record);
		}));
	}
}
