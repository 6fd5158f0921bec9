/*
 * Implements the SmartOffice account Contact record type and adds a phone number search to the
 * base name search. SearchAsync starts the base search and, only when the parameters carry
 * telephone digits, runs SearchPhonesAsync, then merges both result sets by record Id.
 * SearchPhonesAsync builds its request from CreatePhoneSearchRequest, adds a number condition,
 * posts it, and turns each Contact nested under a returned Phone into an address book record.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;

namespace CrmAddin.SmartOffice.Api
{
	/// <summary>
	/// Implements the SmartOffice "Contact" which is an Account Contact
	/// </summary>
	class ContactRecordType : SmartOfficeRecordType
    {
		internal new static string SingularName { get { return "Contact"; } }
		internal new static string PluralName { get { return $"{SingularName}s"; } }

		protected override string[] SearchableNameFields { get; } = { "FirstName", "MiddleName", "LastName" };

		protected override Dictionary<string, AddressBookFieldDescriptor> PropertyToDescriptorMap { get; } = new Dictionary<string, AddressBookFieldDescriptor>()
		{
			{ "Title",			AddressBookFieldDescriptor.Title },
			{ "FullName",		AddressBookFieldDescriptor.ContactName },
			{ "FirstName",		AddressBookFieldDescriptor.FirstName },
			{ "MiddleName",		SmartOfficeRecordType.MiddleName },
			{ "LastName",		AddressBookFieldDescriptor.LastName },
		};

		protected override Dictionary<AddressBookFieldDescriptor, string> DescriptorToPropertyMap { get; } = new Dictionary<AddressBookFieldDescriptor, string>()
		{
			{ AddressBookFieldDescriptor.Title,		"Title" },
			{ AddressBookFieldDescriptor.FirstName,	"FirstName" },
			{ SmartOfficeRecordType.MiddleName,		"MiddleName" },
			{ AddressBookFieldDescriptor.LastName,	"LastName" },
		};

		public ContactRecordType( ICrmAddin addin ) : base( addin, "Contact", SingularName )
		{
		}

		/// <summary>
		/// Creates a request to find a phone number
		/// </summary>
		public XElement CreatePhoneSearchRequest()
		{
			var request = SmartOfficeXmlHelpers.CreateXRequest( ( Addin as SmartOfficeAddin ).Settings );
			var search = new XElement( "search" );
			request.Add( search );
			var obj = new XElement( "object" );
			search.Add( obj );
			var phone = new XElement( "Phone" );
			obj.Add( phone );
			// The empty Number, ContactID and PhoneTypeText elements name the Phone fields placed
			// in the request object.
			phone.Add( new XElement( "Number", "" ) );
			phone.Add( new XElement( "ContactID", "" ) );
			phone.Add( new XElement( "PhoneTypeText", "" ) );

			var contact = new XElement( "Contact" );
			phone.Add( contact );
			// The Contact element nested in Phone receives the descriptor fields, which is the
			// shape SearchPhonesAsync reads back from each returned Phone.
			AddDescriptorFields( request, contact );

			return request;
		}

		public override async Task<IEnumerable<AddressBookRecord>> SearchAsync( IXRIRIX.Common.Core.SearchParameters searchParameters )
		{
			// The base search is started first and awaited last, so it runs while the phone search
			// is awaited.
			var baseSearchTask = base.SearchAsync( searchParameters ).ConfigureAwait( false );

			// A null TelephoneNumber or empty digits skips the phone request entirely and adds no
			// results.
			IEnumerable<AddressBookRecord> phoneResults = string.IsNullOrEmpty( searchParameters.TelephoneNumber?.SearchDigits ) ?
				Enumerable.Empty<AddressBookRecord>()
				: await SearchPhonesAsync( searchParameters );

			var baseResults = await baseSearchTask;

			// Union with the Id comparer keeps phone results first and drops base results whose Id
			// has already appeared; for example, phone ids {1,2} and base ids {2,3} give 1, 2, 3.
			return phoneResults.Union( baseResults, new AddressBookRecordComparer() ).Distinct();
		}

		async Task<IEnumerable<AddressBookRecord>> SearchPhonesAsync( IXRIRIX.Common.Core.SearchParameters searchParameters )
		{
			var addin = Addin as SmartOfficeAddin;

			var results = new List<AddressBookRecord>();

			var request = CreatePhoneSearchRequest();
			var searchTerm = request.Element( "search" );

			var condition = new XElement( "condition" );
			searchTerm.Add( condition );

			// Matches phone numbers that end with the search digits; the connector passed here is
			// stripped below when it ends up as the last element.
			SmartOfficeXmlHelpers.AddCondition( condition, "Number", "ends", searchParameters.TelephoneNumber?.SearchDigits, "and" );

			// Remove temporary and/or clauses
			if( "and" == condition.Elements().Last()?.Name || "or" == condition.Elements().Last()?.Name )
			{
				condition.Elements().Last().Remove();
			}

			var response = await addin.Client.PostAsync( "send", request.ToString() );

			foreach( var contact in response.Element( "search" ).Elements( "Phone" ).Elements( "Contact" ) )
			{
				var rec = GetAddressBookRecordFromXml( contact );

				// The server filters only on the number suffix, so each record is checked again
				// against the full parameters, with no name match flags.
				if( rec.MatchesSearchParameters( searchParameters, AddressBookRecordExtensions.NameMatchFlags.None ) )
				{
					// A contact with several matching phones comes back once per phone, so it is
					// kept only the first time its Id is seen.
					if( null == results.FirstOrDefault( x => x.Id == rec.Id ) )
					{
						results.Add( rec );
					}
				}
			}

			return results.ToArray();
		}
		/// <summary>
		/// Treats two records as equal when their Ids are equal and hashes on the Id alone, which
		/// is how Union merges the result sets.
		/// </summary>
		class AddressBookRecordComparer : IEqualityComparer<AddressBookRecord>
		{
			public bool Equals( AddressBookRecord p1, AddressBookRecord p2 )
			{
				return p1.Id == p2.Id;
			}
			public int GetHashCode( AddressBookRecord p )
			{
				return p.Id.GetHashCode();
			}
		}
	}
}
