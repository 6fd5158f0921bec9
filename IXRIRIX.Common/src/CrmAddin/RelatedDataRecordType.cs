namespace IXRIRIX.Common.CrmAddin;

/// <summary>
/// Describes the 'type' of data that makes up a related
/// AddressBookRecord data kind
/// </summary>
public class RelatedDataRecordType
{
    /// <summary>
    /// Nothing is validated here; id is expected to be unique only within the given addin.
    /// </summary>
    public RelatedDataRecordType(ICrmAddin addin, string id, string name, RelatedDataKind relationKind)
    {
        this.Addin = addin;
        this.Id = id;
        this.Name = name;
        this.RelationKind = relationKind;
    }

    /// <summary>
    /// The crm addin
    /// </summary>
    public ICrmAddin Addin { get; }
    /// <summary>
    /// An unique id - in the context of the Addin
    /// </summary>
    public string Id { get; }
    /// <summary>
    /// A human readable name 
    /// </summary>
    public string Name { get; }
    /// <summary>
    /// How this related record is linked to its parent record
    /// </summary>
    public RelatedDataKind RelationKind { get; }
    /// <summary>
    /// Falls back to Id when Name is null, so a nameless type still shows something in lists.
    /// </summary>
    public override string ToString()
    {
        return this.Name ?? this.Id;
    }
}
