/*
 * Builds the company record type for the address book and turns a search into CRM filter groups
 * for companies. GetSearchFilterGroups starts from phone filters or one empty group, then appends
 * name, city and other-word filters to each group that still has fewer than three filters. It
 * copies a group wherever it needs two alternatives. A search by email address yields no groups.
 */
namespace CrmAddin.Hubspot
{
  using System.Collections.Generic;
  using System.Linq;
  using System.Text.RegularExpressions;

  using IXRIRIX.Common.Core;
  using IXRIRIX.Common.CrmAddin;

  internal class Company : HubspotEntity
  {
    internal override string LastModifiedDatePropertyName => "hs_lastmodifieddate";

    internal override string ObjectName => "companies";

    internal Company( HubspotAddin addin )
    {
      Addin = addin;
      RecordType = new AddressBookRecordType( addin, "Companies", "Company", true, false, null );
      // Each entry pairs a CRM property name with an address book field; "type" also carries the
      // values it may hold, and "address2" gets its own descriptor placed at the Street ordinal.
      Properties = new Property[]
      {
        new Property( "type", AddressBookFieldDescriptor.ContactType, new string[] { "PROSPECT", "PARTNER", "RESELLER", "VENDOR", "OTHER" } ),
        new Property( "address", AddressBookFieldDescriptor.Street ),
        new Property( "city", AddressBookFieldDescriptor.City ),
        new Property( "state", AddressBookFieldDescriptor.State ),
        new Property( "zip", AddressBookFieldDescriptor.PostalCode ),
        new Property( "country", AddressBookFieldDescriptor.Country ),
        new Property( "address2", new AddressBookFieldDescriptor( "street2", FieldType.String, FieldWellKnownName.Alt_Street, "Street 2", AddressBookFieldDescriptor.Street.Ordinal ) ),
        new Property( "description", AddressBookFieldDescriptor.Notes ),
        new Property( "name", AddressBookFieldDescriptor.CompanyName ),
        new Property( "phone", AddressBookFieldDescriptor.Phone ),
        new Property( "website", AddressBookFieldDescriptor.Website )
      };
    }

    /// <summary>
    /// Returns each run of digits in order, so "+1 (234) 567-89" gives ["1", "234", "567", "89"],
    /// and a string with no digits gives an empty array.
    /// </summary>
    private static string[] TokenizeTel( string displayTel )
    {
      return Regex.Matches( displayTel, @"\d{1,}", RegexOptions.Compiled ).Cast<Match>().Select( m => m.Value ).ToArray();
    }

    internal override IEnumerable<FilterGroup> GetSearchFilterGroups( SearchParameters search )
    {
      // Companies are not matched by email, so an email search returns no groups.
      if( !string.IsNullOrEmpty( search.EmailAddress ) )
      {
        return Enumerable.Empty<FilterGroup>();
      }

      var groups = new List<FilterGroup>();

      if( search.TelephoneNumber != null )
      {
        var tokenized = TokenizeTel( search.TelephoneNumber.DisplayTel );
        // Reversing first lets the stable sort keep later tokens ahead among equal lengths; "01
        // 234 5678" gives ["5678", "234", "01"], and at most three are kept since groups hold no
        // more than three filters.
        var tokens = tokenized.Reverse().OrderByDescending( token => token.Length ).Take( 3 ).ToArray();
        groups.Add( new FilterGroup( tokens.Select( t => new Filter( "phone", Filter.SearchOperator.Contains, t ) ) ) );
        if( tokens.Length > 1 )
        {
          // Also matches the number stored without separators, here "012345678".
          groups.Add( new FilterGroup( new[] { new Filter( "phone", Filter.SearchOperator.Contains, string.Join( "", tokenized ) ) } ) );
        }

        // When the number's country is also the formatting country, the national form is rewritten
        // internationally: with StdAccess "0", area "1" and phone code "99", ["01", "234", "5678"]
        // becomes ["99", "1", "234", "5678"], giving tokens ["5678", "234", "99"] and the joined
        // "9912345678".
        if( search.TelephoneNumber.Area.Country != null && search.TelephoneNumber.Area.Country.PhoneCode == search.TelephoneNumber.FormattingArea.Country?.PhoneCode )
        {
          var stdCodeAndArea = search.TelephoneNumber.Area.Country.StdAccess + search.TelephoneNumber.Area.Code;
          if( tokenized[ 0 ] == stdCodeAndArea )
          {
            tokenized[ 0 ] = tokenized[ 0 ].Substring( search.TelephoneNumber.Area.Country.StdAccess.Length );
            tokenized = new[] { search.TelephoneNumber.Area.Country.PhoneCode }.Concat( tokenized ).ToArray();
          }

          tokens = tokenized.Reverse().OrderByDescending( token => token.Length ).Take( 3 ).ToArray();
          groups.Add( new FilterGroup( tokens.Select( t => new Filter( "phone", Filter.SearchOperator.Contains, t ) ) ) );
          if( tokenized.Length > 1 )
          {
            groups.Add( new FilterGroup( new[] { new Filter( "phone", Filter.SearchOperator.Contains, string.Join( "", tokenized ) ) } ) );
          }
        }

        // Matches any company that has a phone value, so name, city or other filters added later
        // can still find companies whose stored phone matches none of the forms above.
        groups.Add( new FilterGroup( new[] { new Filter( "phone", Filter.SearchOperator.HasProperty, null ) } ) );
      }
      else
      {
        // An empty group gives the name, place and other filters a group to join.
        groups.Add( new FilterGroup( Enumerable.Empty<Filter>() ) );
      }

      if( search.Names?.Any( n => !string.IsNullOrEmpty( n ) ) == true )
      {
        var name = string.Join( " ", search.Names );
        foreach( var fg in groups.Where( fg => fg.Count < 3 ) )
        {
          fg.Add( new Filter( "name", Filter.SearchOperator.Contains, name ) );
        }
      }

      if( search.Places?.Any( p => !string.IsNullOrEmpty( p ) ) == true )
      {
        var place = string.Join( " ", search.Places );
        foreach( var fg in groups.Where( fg => fg.Count < 3 ) )
        {
          fg.Add( new Filter( "city", Filter.SearchOperator.Contains, place ) );
        }
      }

      if( search.Others?.Any( w => !string.IsNullOrEmpty( w ) ) == true )
      {
        var other = string.Join( " ", search.Others );
        // ToArray snapshots the groups because the loop adds to the list; each group splits into a
        // copy matching the website and the original matching the description, with new Filter
        // objects so the two share none.
        foreach( var fg in groups.Where( fg => fg.Count < 3 ).ToArray() )
        {
          var fg2 = new FilterGroup( fg.Filters.Select( f => new Filter( f.PropertyName, f.Operator, f.Value ) ) );
          fg2.Add( new Filter( "website", Filter.SearchOperator.Contains, other ) );
          groups.Add( fg2 );
          fg.Add( new Filter( "description", Filter.SearchOperator.Contains, other ) );
        }
      }

      return groups;
    }
  }
}
