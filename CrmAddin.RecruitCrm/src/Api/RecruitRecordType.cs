/*
 * Provides the shared base for Recruit CRM record types: the slug acts as record id, and ids take
 * the form "<type id>:<slug>". Custom fields whose field_type is phone number or email become
 * extra Phone or Email fields. Search turns SearchParameters into one API search. It keeps
 * converting and filtering results page by page, following NextPageUrl, until it has collected
 * Count + Offset matches or there are no pages left. Subclasses supply the field maps and say
 * whether search is supported.
 */
using CrmAddin.Common;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;

namespace CrmAddin.RecruitCrm.Api
{
	internal abstract class RecruitRecordType : CrmRecordType
	{
		#region Base Properties

		internal abstract bool SupportsSearch { get; }

		protected override string IdProperty => "slug";
		/// <summary>
		/// For the "contacts" type a slug "abc" becomes the id "contacts:abc".
		/// </summary>
		protected override string IdFormat => base.Id + ":{0}";
		// The dynamic field ids come from each record's custom fields, so an empty record declares none.
		protected override bool IncludeDynamicFieldsInEmptyRecord => false;

		/// <summary>
		/// Each matching custom_fields entry becomes a field whose descriptor id comes from
		/// field_name and whose value comes from value.
		/// </summary>
		protected override List<DynamicDescriptorDefinition> DynamicDescriptorDefinitions { get; } = new List<DynamicDescriptorDefinition>
		{
			new DynamicDescriptorDefinition
			{
				AbfdIdExpression = "@(path:{field_name})",
				AbfValueExpression = "@(path:{value})",
				BaseDescriptor = AddressBookFieldDescriptor.Phone,
				Selector = "custom_fields[?(@.field_type=='phonenumber')]",
			},
			new DynamicDescriptorDefinition
			{
				AbfdIdExpression = "@(path:{field_name})",
				AbfValueExpression = "@(path:{value})",
				BaseDescriptor = AddressBookFieldDescriptor.Email,
				Selector = "custom_fields[?(@.field_type=='email')]",
			}
		};

		#endregion

		internal RecruitRecordType( RecruitCrmAddin addin, string id, string name )
			: base( addin, id, name )
		{
		}

		protected override AddressBookField GetAddressBookField( AddressBookFieldDescriptor descriptor, object value )
		{
			// Workaround to sanitize the Notes field
			if ( value is string s && descriptor == AddressBookFieldDescriptor.Notes && !string.IsNullOrEmpty( s ) )
			{
				// HTML in notes is reduced to plain text by the helper before the field is built.
				CrmAddin.Common.HtmlHelper.TryGetTextFromHtml( s, out s );
				value = s;
			}

			return base.GetAddressBookField( descriptor, value );
		}

		public override async Task<IEnumerable<AddressBookRecord>> SearchAsync( SearchParameters searchParameters )
		{
			if ( !SupportsSearch ) throw new NotSupportedException();
			// An id belonging to another record type cannot match here, so an empty result is
			// returned without any request.
			if ( !string.IsNullOrEmpty( searchParameters.Id ) && !searchParameters.Id.StartsWith( Id + ":" ) )
			{
				return Enumerable.Empty<AddressBookRecord>();
			}

			var recruitCrmAddin = ( RecruitCrmAddin ) Addin;
			var names = searchParameters.Names.SelectNonEmptyAndTrim().ToArray();
			// Strips the type prefix and colon, turning "contacts:abc" back into the slug "abc".
			string slug = searchParameters.Id?.Substring( Id.Length + 1 );
			// The E164TelSearch setting picks the E.164 form of the number over the dial string.
			string phoneNumber = recruitCrmAddin.Settings.E164TelSearch ? searchParameters.TelephoneNumber?.E164 : searchParameters.TelephoneNumber?.DialString;
			if ( searchParameters.TelephoneNumber?.International == true && phoneNumber != null )
			{
				if ( searchParameters.TelephoneNumber.FormattingArea?.Country?.IntAccess != null && phoneNumber.StartsWith( searchParameters.TelephoneNumber.FormattingArea.Country.IntAccess ) )
				{
					// For an international number the country's international access prefix
					// becomes "+", so with a prefix of "00", "0044123" becomes "+44123".
					phoneNumber = "+" + phoneNumber.Substring( searchParameters.TelephoneNumber.FormattingArea.Country.IntAccess.Length );
				}
			}

			// The first name is the first entry and the last name the final one, and only when
			// there are at least two names. Places are joined with spaces into the state filter,
			// except for contacts.
			GetResponse result = await recruitCrmAddin.Client.SearchAsync(
					Id, false, searchParameters.EmailAddress,
					names.Length > 0 ? names[0] : null,
					names.Length > 1 ? names[names.Length - 1] : null,
					null,
					Id == "contacts" ? null : string.Join( " ", searchParameters.Places.SelectNonEmptyAndTrim() ),
					null, slug, phoneNumber )
				.ConfigureAwait( false );

			List<AddressBookRecord> records = new List<AddressBookRecord>();
			// Collects Count + Offset matches in total, for example 5 + 10 = 15, across as many
			// result pages as needed.
			while ( records.Count < searchParameters.Count + searchParameters.Offset )
			{
				foreach ( var responseItem in result.Data )
				{
					AddressBookRecord record = GetAddressBookRecordFromJson( responseItem );
					const AddressBookRecordExtensions.NameMatchFlags openOutlookNameMatchFlags =
						AddressBookRecordExtensions.NameMatchFlags.PersonName;
					// Each API hit is checked again locally, matching names as a person name.
					if ( record.MatchesSearchParameters( searchParameters, openOutlookNameMatchFlags ) )
					{
						records.Add( record );
						// This break leaves only the inner loop; the outer while condition then
						// ends the search.
						if ( records.Count >= searchParameters.Count + searchParameters.Offset ) break;
					}
				}

				// Asks for another page only while matches are still short and the response gave a
				// next-page URL.
				if ( records.Count < searchParameters.Count + searchParameters.Offset &&
					!string.IsNullOrEmpty( result.NextPageUrl ) )
				{
					result = await recruitCrmAddin.Client.SearchNextPageAsync( result.NextPageUrl ).ConfigureAwait( false );
				}
				else
				{
					break;
				}
			}

			return records;
		}
	}
}
