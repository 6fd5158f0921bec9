using System;
using System.Linq;

namespace IXRIRIX.Common.CrmAddin;

/// <summary>
/// An address book type that holds a well known record type
/// CBA uses this type to describe a type of AddressBookRecord
/// 
/// CRM Implementation creates this type for an Entity (dynamics)
/// or using DB Lookup / columns (SQL) but it generally means the
/// CrmAddin picks a well known column (name) and table/view (id)
/// and exposes some extra features.
/// 
/// Eg - the base SQL Crm Addins use
///        id sql_customers
///        name Customers
/// for a Contacts table exposed as AddressBooks 
/// it is defined a view
///     CREATE VIEW [dbo].[sql_customers]       
/// </summary>
public class AddressBookRecordType
{

    /// <summary>
    /// Only the related data types default when null, becoming an empty array so callers can
    /// enumerate without a null check. The addin, id and name are stored as given, and the addin is
    /// used later by CreateEmptyRecord.
    /// </summary>
    public AddressBookRecordType(ICrmAddin addin, string id, string name,
        bool canCreate = false, bool canShowInEditMode = false,
        RelatedDataRecordType[] relatedDataRecordTypes = null, bool isResidential = false)
    {
        this.Id = id;
        this.Addin = addin;
        this.Name = name;
        this.CanCreate = canCreate;
        this.CanShowInEditMode = canShowInEditMode;
        this.IsResidential = isResidential;
        // Null becomes an empty array, so RelatedDataRecordTypes is never null.
        this.RelatedDataRecordTypes = relatedDataRecordTypes ?? Array.Empty<RelatedDataRecordType>();
    }

    /// <summary>
    /// Creation is delegated to the addin with this type's Id. This only works when the addin
    /// implements IModifyFeature; CanCreate is not consulted here.
    /// </summary>
    public AddressBookRecord CreateEmptyRecord()
    {
        if (Addin is IModifyFeature modAddIn)
            return modAddIn.CreateEmptyRecord(this.Id);

        // Any addin without IModifyFeature throws NotSupportedException, and a null Addin throws
        // NullReferenceException on GetType.
        throw new NotSupportedException($"{Addin.GetType()} doesn't support {nameof(IModifyFeature)}");
    }

    /// <summary>
    /// Gets the unique id of the record
    /// probably seeded from the CrmAddin code in case they wnat to customize the browser list filters
    /// </summary>
    public string Id { get; }

    /// <summary>
    /// The ICrmAddin that supplies this record type
    /// </summary>
    public ICrmAddin Addin { get; }

    /// <summary>
    /// Gets the friendly name of this type - to be shown in the ux
    /// </summary>
    public string Name { get; }

    /// <summary>
    /// Is it a type that allow creation of new records
    /// </summary>
    public bool CanCreate { get; }
    /// <summary>
    /// Defines if the ui can show this addressblock in edit mode
    /// </summary>
    public bool CanShowInEditMode { get; }

    /// <summary>
    /// Allows marking the address book as residential - in the directory & browser ui
    /// </summary>
    public bool IsResidential { get; }

    /// <summary>
    /// Gets a list of Record infos that may be associated with a record of this type
    /// </summary>
    public RelatedDataRecordType[] RelatedDataRecordTypes { get; }

}
