using System.Collections.Generic;
using System.Linq;
using IXRIRIX.Common.Core;

namespace IXRIRIX.Common.CrmAddin;

/// <summary>
/// Cached address book data
/// </summary>
public class CacheItem : ISearchable
{
       

    /// <summary>
    /// Each index left null is copied from the record once, at construction. Later changes to the
    /// record are not reflected until a new CacheItem is built. A null record throws when any index
    /// is omitted.
    /// </summary>
    public CacheItem(AddressBookRecord record,
        string[] telIndex = null,
        string[] nameIndex = null,
        string[] otherIndex = null,
        string[] placesIndex = null,
        string[] emailsIndex = null)
    {
        this.Record = record;
        this.TelephonesIndex = telIndex ?? Record.TelephonesIndex.ToArray();
        this.NamesIndex = nameIndex ?? Record.NamesIndex.ToArray();
        this.OthersIndex = otherIndex ?? Record.OthersIndex.ToArray();
        this.PlacesIndex = placesIndex ?? Record.PlacesIndex.ToArray();
        this.EmailsIndex = emailsIndex ?? Record.EmailsIndex.ToArray();
    }


    /// <summary>
    /// Gets the Crm AddressBook record from which this cached data was generated
    /// </summary>
    public AddressBookRecord Record { get; }

    public IEnumerable<string> TelephonesIndex { get; }
    public IEnumerable<string> NamesIndex { get; }
    public IEnumerable<string> OthersIndex { get; }
    public IEnumerable<string> PlacesIndex { get; }
    /// <summary>
    /// Id is read through to the record rather than stored, so it throws if Record is null.
    /// </summary>
    public string Id { get => Record.Id; }
    public IEnumerable<string> EmailsIndex { get; }

    /// <summary>
    /// Used during refresh to indicate a cached item is stale
    /// and can be either marked as missing or removed wholly
    /// </summary>
    public bool IsOld { get; set; }
}
