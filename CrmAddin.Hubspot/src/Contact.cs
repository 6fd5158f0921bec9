/*
 * Builds the contact record type and turns a search into CRM filter groups for contacts. A phone
 * number starts two groups, one on the calculated phone field and one on the calculated mobile
 * field; with no phone number a single empty group is used instead. Email, names, city and other
 * words are then added to each group with fewer than three filters. Names and other words split
 * each group into two variants, so the result can hold several times as many groups as it started
 * with.
 */
namespace CrmAddin.Hubspot
{
  using System.Collections.Generic;
  using System.Linq;

  using IXRIRIX.Common.Core;
  using IXRIRIX.Common.CrmAddin;

  internal class Contact : HubspotEntity
  {
    internal override string LastModifiedDatePropertyName => "lastmodifieddate";

    internal override string ObjectName => "contacts";

    internal Contact( HubspotAddin addin )
    {
      Addin = addin;
      RecordType = new AddressBookRecordType( addin, "Contacts", "Contact", true, false, null );
      Properties = new Property[]
      {
        new Property( "phone", AddressBookFieldDescriptor.Phone ),
        new Property( "mobilephone", new AddressBookFieldDescriptor( "mobile", FieldType.PhoneNumber, FieldWellKnownName.CellPhone, "Mobile", int.MaxValue ) ),
        new Property( "company", AddressBookFieldDescriptor.CompanyName ),
        new Property( new[] { "firstname", "lastname" }, AddressBookFieldDescriptor.ContactName ),
        new Property( "associatedcompanyid", new AddressBookFieldDescriptor( "associatedcompanyid", FieldType.String, FieldWellKnownName.None, "Associated Company Id", int.MaxValue ), true ),
        new Property( "email", AddressBookFieldDescriptor.Email ),
        new Property( "jobtitle", AddressBookFieldDescriptor.JobTitle ),
        new Property( "message", AddressBookFieldDescriptor.Notes ),
        new Property( "website", AddressBookFieldDescriptor.Website ),
        new Property( "address", AddressBookFieldDescriptor.Street ),
        new Property( "city", AddressBookFieldDescriptor.City ),
        new Property( "state", AddressBookFieldDescriptor.State ),
        new Property( "zip", AddressBookFieldDescriptor.PostalCode ),
        new Property( "country", AddressBookFieldDescriptor.Country )
      };
    }

    internal override IEnumerable<FilterGroup> GetSearchFilterGroups( SearchParameters search )
    {
      var groups = new List<FilterGroup>();

      if( search.TelephoneNumber != null )
      {
        var phone = search.TelephoneNumber.SearchDigits;
        // SearchDigits is matched against calculated fields rather than the raw phone and mobile
        // properties.
        groups.Add( new FilterGroup( new Filter( "hs_searchable_calculated_phone_number", Filter.SearchOperator.Contains, phone ) ) );
        groups.Add( new FilterGroup( new Filter( "hs_searchable_calculated_mobile_number", Filter.SearchOperator.Contains, phone ) ) );
      }
      else
      {
        groups.Add( new FilterGroup( Enumerable.Empty<Filter>() ) );
      }

      if( !string.IsNullOrEmpty( search.EmailAddress ) )
      {
        foreach( var fg in groups.Where( fg => fg.Count < 3 ) )
        {
          fg.Add( new Filter( "email", Filter.SearchOperator.Contains, search.EmailAddress ) );
        }
      }

      if( search.Names?.Any( n => !string.IsNullOrEmpty( n ) ) == true )
      {
        // Names ["Ann", "Lee", "Ray"] give firstName "Ann" and lastName "Lee Ray"; empty entries
        // are skipped, so a single name leaves lastName empty.
        var firstName = search.Names.Where( n => !string.IsNullOrEmpty( n ) ).FirstOrDefault();
        var lastName = string.Join( " ", search.Names.Where( n => !string.IsNullOrEmpty( n ) ).Skip( 1 ) );
        // Snapshots the groups, since copies are added inside the loop; the copy searches
        // firstName as first name and lastName as last name, and the original gets them swapped,
        // so a name typed surname first still matches. Each second filter is added only while the
        // group stays under three.
        foreach( var fg in groups.Where( fg => fg.Count < 3 ).ToArray() )
        {
          var fg2 = new FilterGroup( fg.Filters.Select( f => new Filter( f.PropertyName, f.Operator, f.Value ) ) );
          fg2.Add( new Filter( "firstname", Filter.SearchOperator.Contains, firstName ) );
          if( fg2.Count < 3 && !string.IsNullOrEmpty( lastName ) )
          {
            fg2.Add( new Filter( "lastname", Filter.SearchOperator.Contains, lastName ) );
          }

          groups.Add( fg2 );

          fg.Add( new Filter( "lastname", Filter.SearchOperator.Contains, firstName ) );
          if( fg.Count < 3 && !string.IsNullOrEmpty( lastName ) )
          {
            fg.Add( new Filter( "firstname", Filter.SearchOperator.Contains, lastName ) );
          }
        }
      }

      if( search.Places?.Any( p => !string.IsNullOrEmpty( p ) ) == true )
      {
        var place = string.Join( " ", search.Places );
        // This also runs over the name copies, so every group under three filters gets the city.
        foreach( var fg in groups.Where( fg => fg.Count < 3 ) )
        {
          fg.Add( new Filter( "city", Filter.SearchOperator.Contains, place ) );
        }
      }

      if( search.Others?.Any( w => !string.IsNullOrEmpty( w ) ) == true )
      {
        var other = string.Join( " ", search.Others );
        // Each group under three filters splits into a copy matching the website and the original
        // matching the message.
        foreach( var fg in groups.Where( fg => fg.Count < 3 ).ToArray() )
        {
          var fg2 = new FilterGroup( fg.Filters.Select( f => new Filter( f.PropertyName, f.Operator, f.Value ) ) );
          fg2.Add( new Filter( "website", Filter.SearchOperator.Contains, other ) );
          groups.Add( fg2 );

          fg.Add( new Filter( "message", Filter.SearchOperator.Contains, other ) );
        }
      }

      return groups;
    }
  }
}
