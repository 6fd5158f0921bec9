using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using System.Xml.XPath;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Windows.Native;

namespace CrmAddin.Goldmine.Api
{
	/// <summary>
	/// Client for operations that are to be performed against GoldMine.
	/// </summary>
	internal class GoldmineClient : IDisposable
	{
		/// <summary>
		/// Initialize a new GoldMine client instance
		/// </summary>
		internal GoldmineClient(string user, string password)
		{
			// Both constructors log in straight away, so creating this client blocks for up to 5
			// seconds per connection while GoldMine gets ready.
			_data = new GoldmineDataClient(user, password);
			_ui   = new GoldmineUIClient(user, password);
		}

		private bool _isDisposed;
		private GoldmineDataClient _data;
		private GoldmineUIClient _ui;

		protected virtual void Dispose(bool disposing)
		{
			if (!this._isDisposed)
			{
				if (disposing)
				{
					try
					{
						// "0" closes every open query handle, not only those opened by this
						// instance.
						Close("0");
					}
					catch (Exception ex)
					{
						Logger.Error($"Failed to close query handles. GM database resources may leak. Exception: {ex}");
					}
				}

				_isDisposed = true;
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Throws if the response doesn't contain a success code.
		/// </summary>
		internal static void EnsureSuccessResponse(XElement response)
		{
			// Codes of 1 or more mean success. A missing status element leaves status at its
			// default, which gives a null message and code "0".
			if (!TryGetResponseStatus(response, out var status) || status.Code < 1)
			{
				Logger.Error($"Response does not indicate success: {response.ToString(SaveOptions.DisableFormatting)}");
				throw new GoldmineException(status.Status, status.Code.ToString());
			}
		}

		/// <summary>
		/// Tries to get the response status code and description information from an XML response document.
		/// </summary>
		internal static bool TryGetResponseStatus(XElement response, out ResponseStatus status)
		{
			var node = response?.Element("status");
			if (node == null)
			{
				Logger.Warning($"Response does not contain status element: {response.ToString(SaveOptions.DisableFormatting)}");
				status = default;
				return false;
			}

			// A code attribute that is missing or will not parse gives 0, which counts as failure.
			int.TryParse(node.Attribute("code")?.Value ?? "0", out var code);
			status = new ResponseStatus {Code = code, Status = node.Value};
			return true;
		}

		/// <summary>
		/// Executes a raw query against the GM database
		/// </summary>
		internal string Query(string sql)
		{
			// On success the status code is the handle of the new query, which Fetch and Close
			// then use.
			var element = _data.ExecuteCommand("DS_Query", new DataParameters {{"SQL", sql}}, true);
			EnsureSuccessResponse(element);
			return element.Element("status").Attribute("code").Value;
		}

		/// <summary>
		/// Fetch contacts from GM and return them as a sequence of data transfer contact objects
		/// </summary>
		internal FetchResponse Fetch(string queryHandle, int recCount)
		{
			var response = _data.ExecuteCommand("DS_Fetch", new DataParameters {{"Area", queryHandle}, {"RecCount", recCount.ToString(CultureInfo.InvariantCulture)}}, true);
			EnsureSuccessResponse(response);
			return new FetchResponse(response);
		}

		/// <summary>
		/// Close GoldMine stream queries
		/// </summary>
		/// <param name="queryHandle">0 to close all outstanding queries, otherwise the handle of the query to close</param>
		internal void Close(string queryHandle)
		{
			var element = _data.ExecuteCommand("DS_Close", new DataParameters {{"Area", queryHandle}}, true);
			EnsureSuccessResponse(element);
		}

		/// <summary>
		/// Reads in pages of 100 until end of file. The finally block closes the handle even when a
		/// fetch throws, and the whole result is held in memory.
		/// </summary>
		internal IEnumerable<ContactDto> QueryAndFetchAll(string sql)
		{
			var contacts = new List<ContactDto>();
			var queryHandle = Query(sql);
			try
			{
				FetchResponse fetchResponse;
				do
				{
					fetchResponse = Fetch(queryHandle, 100);
					contacts.AddRange(fetchResponse.Contacts);
				}
				while (!fetchResponse.EndOfFile);
			}
			finally
			{
				Close(queryHandle);
			}

			return contacts;
		}

		/// <summary>
		/// Open a contact. GM will bring its main window tp the fore.
		/// </summary>
		/// <param name="recId">internal RECID unique identifier to open</param>
		internal void OpenContact(string recId)
		{
			// Gets the hWnds of the browse controls in every contact list view window. The ??
			// never applies, because Select does not return null.
			IEnumerable<string> SelectGmWndBrowseHandles(XElement element) =>
				element.XPathSelectElements(
					"data[@name='WindowsList']/data[@name='window']/data[@name='WindowInternalName' and text()='DIALOG: clContactListView']/../data[@name='Controls']//data[@name='gmWndBrowse']/data[@name='hWnd']"
				).Select(bw => bw?.Value) ?? Enumerable.Empty<string>();

			// This call also captures the window list as it was before the new contact window
			// opens, which step 1 needs.
			var gmMainWindow = GetGoldmineMainWindow(out var windows);
			if (gmMainWindow != null)
				gmMainWindow.BringToFront();
			else
				Logger.Warning($"Could not find GoldMine app window. Continuing with pop anyway.");

			// GM has an obscure but fundamental flaw in the UI COM object. If you want to open a specific contact on screen
			// e.g. via SetRecID you have to first be able to determine the handle (HWND window id) of the "gmWndBrowse"
			// control that is to be told to reposition - and this is NOT guaranteed to be accessible after any operation that
			// changes the active window including the creation of a window like the New Contact window.

			// Therefore the process is
			// 1. Find all potential browse controls for already existing contacts
			var previousBrowseHwnds = SelectGmWndBrowseHandles(windows);
			// 2. Create the new/blank contact entry window
			windows = _ui.ExecuteCommand("MenuCommand", new DataParameters {{"MenuCommand", "ViewNewContactWindow"}}, true);
			// Code 0 gets its own message because it is the usual result when a modal dialog is
			// blocking the menu command.
			if (TryGetResponseStatus(windows, out var status1))
			{
				if (status1.Code == 0)
					throw new GoldmineException("Failed to open new contact window. There may be a modal dialog already open.");
				if (status1.Code < 1)
					throw new GoldmineException(status1.Status, status1.Code.ToString());
			}
			else
				Logger.Warning($"Failed to get status of response of command to open a new contact window. Continuing with pop anyway. Response: {windows.ToString(SaveOptions.DisableFormatting)}");

			// 3. Retry finding the browsers (for 5 seconds), and remove ones that are already in use as we can't tell, based on the output data from GM, which is the new one.
			var endTime = DateTime.UtcNow.AddSeconds(5);
			// The loop polls with no delay, so it sends GetActiveWindowsList over COM as fast as
			// it can for up to 5 seconds.
			string newContactBrowseHwnd = null;
			while (DateTime.UtcNow < endTime && string.IsNullOrEmpty(newContactBrowseHwnd))
			{
				windows = _ui.ExecuteCommand("GetActiveWindowsList", new DataParameters(), true);
				EnsureSuccessResponse(windows);
				// The new browse control is the one whose hWnd was not there before.
				// previousBrowseHwnds is a lazy query, but it runs over the earlier window list.
				newContactBrowseHwnd = SelectGmWndBrowseHandles(windows).Except(previousBrowseHwnds).FirstOrDefault();
			}

			// 4. Using this handle, tell the new contact browse control to pop (move) to point firstly to a blank new record, then... 
			if (string.IsNullOrEmpty(newContactBrowseHwnd))
				throw new GoldmineException("The gmWndBrowse hWnd could not be found.");
			// Repositions the browse control of the new window, not the one in the main window.
			windows = _ui.ExecuteCommand("SetGridRecID", new DataParameters { { "hWnd", newContactBrowseHwnd }, { "RECID", recId } }, true);
			EnsureSuccessResponse(windows);

			// 5. Tell GoldMine to go to the RecID we want. This fails spectacularly if the gmWndBrowse hwnd for the main window is provided here.
			if (gmMainWindow != null)
			{
				// The Enter key goes to whatever window has focus, so GoldMine has to be brought
				// to the front first.
				gmMainWindow.BringToFront();
				SendKeys.SendWait("{ENTER}");
			}
		}

		internal void OpenHistoryItem(string recId)
		{
			// The window list that comes back is not used; the variable is then overwritten.
			var gmMainWindow = GetGoldmineMainWindow(out var windows);
			if (gmMainWindow != null)
				gmMainWindow.BringToFront();
			else
				Logger.Warning($"Could not find Goldmine app window. Showing history item anyway.");
			windows = _ui.ExecuteCommand("PopCalHistItem", new DataParameters {{"recID", recId}}, true);
			EnsureSuccessResponse(windows);
		}

		/// <summary>
		/// Takes the hWnd of the first window listed and walks up two parents to reach the main
		/// window. It returns null if the handle is missing or either parent is zero.
		/// </summary>
		private Window GetGoldmineMainWindow(out XElement allActiveWindows)
		{
			allActiveWindows = _ui.ExecuteCommand("GetActiveWindowsList", new DataParameters(), true);
			EnsureSuccessResponse(allActiveWindows);
			// If there are no windows, or the hWnd does not parse, the result is null.
			if (long.TryParse(allActiveWindows.XPathSelectElement("data[@name='WindowsList']/data[@name='window']/data[@name='hWnd']")?.Value, out var gmListViewHandle))
			{
				var gmWindowHandle = User32.GetParent(new IntPtr(gmListViewHandle));
				if (IntPtr.Zero != gmWindowHandle)
				{
					gmWindowHandle = User32.GetParent(gmWindowHandle);
					if (IntPtr.Zero != gmWindowHandle)
					{
						return new Window(gmWindowHandle);
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Insert a history entry.
		/// </summary>
		/// <param name="accountNum">The "Contact Code"</param>
		/// <param name="recType">Type of record. Use the HistoryRecordTypes constants defined in Constants.cs</param>
		/// <param name="duration">The full duration of the call</param>
		/// <param name="historyRef">The subject/title</param>
		/// <param name="notesHtml">The notes of the history item, as HTML. May be null</param>
		/// <param name="isPrivate">True if the history item is to be marked private</param>
		/// <returns>The History record ID/pseudo Recid of the new History item</returns>
		internal string InsertHistory(string accountNum, string recType, TimeSpan duration, string historyRef, string notesHtml, bool isPrivate = false)
		{
			// DS_InsertHistory seems to be a trimmed down operation than the GM Insert History UI operation, e.g. the "pending"
			// flag is not exposed, so we call the UI.

			var response = _ui.ExecuteCommand("InsHist", new DataParameters
			{
				{"AccNo",    accountNum},
				{"Duration", $"{(int) duration.TotalHours}:{duration.ToString(@"mm\:ss", CultureInfo.InvariantCulture)}"},
				{"RecType",  recType},
				{"Ref",      historyRef},
				{"Notes",    notesHtml},
				{"Private",  isPrivate ? "1" : "0"}
			}, true);
			// The status text of the response carries the identifier of the new history item.
			EnsureSuccessResponse(response);
			return response.Element("status").Value;
		}

		/// <summary>
		/// displayFlags is sent as its integer value, so combined flags add up, for example
		/// DisplayListIfNoMatch|RestoreFocusAfter gives "12".
		/// </summary>
		internal void PopPhone(string phone, string desc, CallerIdDisplayFlags displayFlags)
		{
			var response = _ui.ExecuteCommand("CallerID", new DataParameters()
			{
				{"Phone", phone},
				{"Description", desc},
				{"All", "1"},
				{"DisplayDialog", ((int) displayFlags).ToString(CultureInfo.InvariantCulture) }
			}, true);

			EnsureSuccessResponse(response);
		}

		/// <summary>
		/// The possible flags for the CallerID command. Can be combined by OR'ing them.
		/// </summary>
		[Flags]
		internal enum CallerIdDisplayFlags
		{
			/// <summary>This flag instructs Goldmine to display its standard Caller ID Dialog when no matching contacts are found.</summary>
			DisplayDialog = 0,
			/// <summary>This flag instructs Goldmine to open a new contact with the specified phone number when no contacts are found that match the phone number.</summary>
			DisplayInNewContactRec = 1,
			/// <summary>This flags instructs Goldmine to display the specified phone number in the formatted fields of the current contact record.</summary>
			DisplayInCurrentContactRec = 2,
			/// <summary>
			/// This flag instructs Goldmine to display a list of contacts when more than one contact matches the specified phone
			/// number, or no contacts are found that match the specified phone number. If this flag is not specified, a format
			/// conflict dialog is displayed on screen even though a valid contact may have been found.
			/// </summary>
			DisplayListIfNoMatch = 4,
			/// <summary>This flag instructs Goldmine to display the performed action in the lower left window.</summary>
			RestoreFocusAfter = 8
		}

		/// <summary>
		/// Sends every field of the contact plus the extra flags, and wraps the first data element
		/// of the reply as the saved contact.
		/// </summary>
		internal ContactDto WriteContact(ContactDto contact)
		{
			DataParameters @params = contact.Data;
			// 2019-07-08 Be a little smarter with this important flag
			if (!string.IsNullOrWhiteSpace(contact.Email)) @params.Add("PrimaryEmail", "1");
			// Sent on every write, no matter what the phone numbers are.
			@params.Add("NonUSAPhone", "1");

			var element = _data.ExecuteCommand("WriteContact", @params, true);
			EnsureSuccessResponse(element);

			return new ContactDto(element.Element("data"));
		}
	}
}
