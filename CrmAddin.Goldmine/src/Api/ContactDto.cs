using System.Runtime.CompilerServices;
using System.Xml.Linq;
using System.Xml.XPath;

namespace CrmAddin.Goldmine.Api
{
	/// <summary>
	/// Data Transfer Object for a contact
	/// </summary>
	internal class ContactDto
	{
		/// <summary>
		/// The GoldMine query result XML DOM node of the data
		/// </summary>
		private readonly XElement _row;

		/// <summary>
		/// CallerMemberName makes the property name the field name, upper-cased to match the column
		/// names in the result rows, so a property must be named like its column or pass the column
		/// explicitly. A missing row or field gives "" rather than null.
		/// </summary>
		private string GetFieldValue([CallerMemberName] string field = "")
		{
			// The field name goes into the XPath unescaped, so a name containing a quote would
			// break the expression.
			return _row?.XPathSelectElement("data[@name='" + field.ToUpperInvariant() + "']")?.Value ?? "";
		}

		/// <summary>
		/// GoldMine Account number
		/// </summary>
		internal string AccountNo  => GetFieldValue();

		/// <summary>
		/// GoldMine internal RECID unique identifier
		/// </summary>
		internal string RecId      => GetFieldValue();

		/// <summary>
		/// Contact name
		/// </summary>
		internal string Name       => GetFieldValue("contact");

		/// <summary>
		/// Company
		/// </summary>
		internal string Company    => GetFieldValue();
		/// <summary>
		/// Department
		/// </summary>
		internal string Department => GetFieldValue();
		/// <summary>
		/// Job title
		/// </summary>
		internal string Title      => GetFieldValue();

		/// <summary>
		/// First phone
		/// </summary>
		internal string Phone1 => GetFieldValue();
		/// <summary>
		/// Second phone
		/// </summary>
		internal string Phone2 => GetFieldValue();
		/// <summary>
		/// Third phone
		/// </summary>
		internal string Phone3 => GetFieldValue();
		/// <summary>
		/// Faxphone
		/// </summary>
		internal string Fax    => GetFieldValue();

		/// <summary>
		/// First line of address
		/// </summary>
		internal string Address1 => GetFieldValue();
		/// <summary>
		/// Second line of address
		/// </summary>
		internal string Address2 => GetFieldValue();
		/// <summary>
		/// Third line of address
		/// </summary>
		internal string Address3 => GetFieldValue();
		/// <summary>
		/// City
		/// </summary>
		internal string City     => GetFieldValue();
		/// <summary>
		/// State
		/// </summary>
		internal string State    => GetFieldValue();
		/// <summary>
		/// Zip
		/// </summary>
		internal string Zip      => GetFieldValue();
		/// <summary>
		/// Coountry
		/// </summary>
		internal string Country  => GetFieldValue();

		/// <summary>
		/// Primary internet site address
		/// </summary>
		internal string WebSite => GetFieldValue();

		/// <summary>
		/// Primary email address
		/// </summary>
		internal string Email => GetFieldValue();

		/// <summary>
		/// ctor. Wrap a DOM node as a contact data transfer object
		/// </summary>
		/// <param name="row">
		/// xml:.//&lt;data name="Return"&gt;&lt;data name="Rows"&gt;&lt;data name="1"&gt;&lt;data name="NameOfField"&gt;Value of field&lt;/data&gt;...
		/// </param>
		internal ContactDto(XElement row)
		{
			// The row may be null; every field property then returns "", but Data throws.
			_row = row;
		}


		/// <summary>
		/// Every child element of the row, each a name/value field, copied into a new parameter
		/// list. WriteContact adds to this list before sending it back.
		/// </summary>
		internal DataParameters Data
		{
			get
			{
				// The elements themselves go into the list, not copies of them, so adding a
				// parameter never changes the row.
				return DataParameters.FromEnumerable(_row.Elements());
			}
		}
	}
}
