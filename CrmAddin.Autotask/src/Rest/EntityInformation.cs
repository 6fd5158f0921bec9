using Newtonsoft.Json;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Core;

namespace CrmAddin.Autotask.Rest
{
    /// <summary>
    /// The entity information.
    /// </summary>
    public class EntityInformationResponse
    {
        /// <summary>
        /// The entity info.
        /// </summary>
        public Info Info { get; set; }
    }

    /// <summary>
    /// The entity information.
    /// </summary>
    public class Info
    {
        /// <summary>
        /// The entity name.
        /// </summary>
        public string Name { get; set; }
        
        /// <summary>
        /// Can entities be created?
        /// </summary>
        public bool CanCreate { get; set; }

        /// <summary>
        /// Can entities be deleted?
        /// </summary>
        public bool CanDelete { get; set; }

        /// <summary>
        /// Can entities be queried?
        /// </summary>
        public bool CanQuery { get; set; }

        /// <summary>
        /// Can entities be updated?
        /// </summary>
        public bool CanUpdate { get; set; }

        /// <summary>
        /// Is the create entity enabled in Autotask?
        /// </summary>
        public string UserAccessForCreate { get; set; }

        /// <summary>
        /// Is the delete entity enabled in Autotask?
        /// </summary>
        public string UserAccessForDelete { get; set; }

        /// <summary>
        /// Is the query entity enabled in Autotask?
        /// </summary>
        public string UserAccessForQuery { get; set; }

        /// <summary>
        /// Is the update entity enabled in Autotask?
        /// </summary>
        public string UserAccessForUpdate { get; set; }

        /// <summary>
        /// Does the entity have user defined fields?
        /// </summary>
        public bool HasUserDefinedFields { get; set; }

        /// <summary>
        /// Does the entity support webhook call outs?
        /// </summary>
        public bool SupportsWebhookCallouts { get; set; }
    }

    /// <summary>
    /// The fields information.
    /// </summary>
    public class FieldsResponse
    {
        /// <summary>
        /// The list of fields.
        /// </summary>
        public EntityMetadata[] Fields { get; set; }

    }

    /// <summary>
    /// Entity metadata.
    /// </summary>
    public class EntityMetadata
    {
        /// <summary>
        /// The name of the field.
        /// </summary>
        public string Name { get; set; }
        
        /// <summary>
        /// The data type.
        /// </summary>
        public string DataType { get; set; }

        /// <summary>
        /// The length.
        /// </summary>
        public int Length { get; set; }
        
        /// <summary>
        /// Is this a required field?
        /// </summary>
        public bool IsRequired { get; set; }
        
        /// <summary>
        /// Is this a read only field?
        /// </summary>
        public bool IsReadOnly { get; set; }

        /// <summary>
        /// Is this a queryable field?
        /// </summary>
        public bool IsQueryable { get; set; }

        /// <summary>
        /// Is this a reference field?
        /// </summary>
        public bool IsReference { get; set; }

        /// <summary>
        /// Reference entity type.
        /// </summary>
        public string ReferenceEntityType { get; set; }

        /// <summary>
        /// Is this a picklist?
        /// </summary>
        public bool IsPickList { get; set; }

        /// <summary>
        /// Picklist values.
        /// </summary>
        public PicklistValue[] PicklistValues { get; set; }

        /// <summary>
        /// Parent value if this is a dependent picklist.
        /// </summary>
        public string PicklistParentValueField { get; set; }

        /// <summary>
        /// Is this a field that can be included in a webhook?
        /// </summary>
        public bool IsSupportedWebhookField { get; set; }
    }

    /// <summary>
    /// A picklist value.
    /// </summary>
    public class PicklistValue
    {
        /// <summary>
        /// The stored value.
        /// </summary>
        public string Value { get; set; }

        /// <summary>
        /// The displayed value.
        /// </summary>
        public string Label { get; set; }
        
        /// <summary>
        /// Is this the default value?
        /// </summary>
        public bool IsDefaultValue { get; set; }
        
        /// <summary>
        /// Sort order.
        /// </summary>
        public int SortOrder { get; set; }
        
        /// <summary>
        /// The parent picklist value.
        /// </summary>
        public string ParentValue { get; set; }
        
        /// <summary>
        /// Is the value active?
        /// </summary>
        public bool IsActive { get; set; }
        
        /// <summary>
        /// Is the value a system value?
        /// </summary>
        public bool IsSystem { get; set; }
    }
}
