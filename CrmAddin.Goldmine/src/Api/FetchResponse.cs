using System;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;

namespace CrmAddin.Goldmine.Api
{
	/// <summary>
	/// A response from GM for a Fetch operation
	/// </summary>
	internal class FetchResponse
	{
		/// <summary>
		/// True if the response indicates the end of the fetch. No more queries allowed.
		/// </summary>
		internal bool EndOfFile { get; }

		/// <summary>
		/// An array of the contacts that were retrieved as the result of this Fetch.
		/// </summary>
		internal ContactDto[] Contacts { get; }

		/// <summary>
		/// The number of contacts that were retrieved / the number of entries in <see cref="Contacts"/>
		/// </summary>
		internal int          RecordCount { get; }

		/// <summary>
		/// Initialize an instance of a contact that can decorate an XML element.
		/// </summary>
		/// <param name="response">
		/// An XML element from with elements must look like the following:
		///	data|@name='Return'|data|@name='CountData' - an integer recount value and an end of file indicator
		///	data|@name='Return'|data|@name='Rows'|data|@name='1'|data|@name='ACCOUNTNO' - GM account number
		///	data|@name='Return'|data|@name='Rows'|data|@name='1'|data|@name='RECID' - See Goldmine\Structure\Rawdata\Contact.cs - this is a unique, permanent ID for the record
		///	data|@name='Return'|data|@name='Rows'|data|@name='1'|data|@name='CONTACT' - contact name
		///	data|@name='Return'|data|@name='Rows'|data|@name='1'|data|@name='PHONE1' - first phone data
		///	data|@name='Return'|data|@name='Rows'|data|@name='1'|data|@name='PHONE2' - phone 2
		///	data|@name='Return'|data|@name='Rows'|data|@name='1'|data|@name='PHONE3' - phone 3
		///	data|@name='Return'|data|@name='Rows'|data|@name='1'|data|@name='FAX' - fax phone
		///	data|@name='Return'|data|@name='Rows'|data|@name='1'|data|@name='EMAIL' - email
		///	data|@name='Return'|data|@name='Rows'|data|@name='1'|data|@name='WEBSITE' - web site
		///	data|@name='Return'|data|@name='Rows'|data|@name='1'|data|@name='COMPANY' - company
		///	data|@name='Return'|data|@name='Rows'|data|@name='ADDRESS1' - address 1
		///	etc.
		/// </param>
		internal FetchResponse(XElement response)
		{
			// The count text is made of an end-of-file character followed by a dash and the record
			// count.
			var countData = response.XPathSelectElement(Constants.CountDataXPath)?.Value;
			// -2022010005 in the last example.
			EndOfFile = (countData?[0] ?? Constants.EndOfFile) == Constants.EndOfFile;
			// Only what follows the first '-' is parsed. If there is no dash, IndexOf gives -1 and
			// the whole string is parsed. If parsing fails, RecordCount stays 0.
			if (countData != null && int.TryParse(countData.Substring(countData.IndexOf('-') + 1), out var recordCount))
				RecordCount = recordCount;

			// No rows gives an empty array, never null.
			Contacts = response.XPathSelectElements(Constants.RowsXPath)
				.Select(row => new ContactDto(row)).ToArray();
		}
	}
}
