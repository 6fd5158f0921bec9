/*
 * Defines the types that Newtonsoft.Json fills from CRM API responses: login and session details,
 * record-type metadata with its fields, actions and custom fields, and generic get and put
 * response wrappers. Every class uses SnakeCaseNamingStrategy, so properties bind to snake_case
 * JSON keys without a per-property attribute. Custom phone and email fields are not read from
 * JSON. They are filled by a separate call to RecordTypeMetadata.SetCustomFields, and both arrays
 * stay null until that call is made.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common;

namespace CrmAddin.Workbooks.Api
{
    /// <summary>
    /// With snake case, SessionId binds to session_id and DefaultOwnOrgId to default_own_org_id. A
    /// key missing from the JSON leaves the property at its default, which is null or 0.
    /// </summary>
    [JsonObject(NamingStrategyType = typeof(Newtonsoft.Json.Serialization.SnakeCaseNamingStrategy))]
    public class LoginInfo
    {
        public string LoginName { get; set; }
        public string DefaultCountry { get; set; }
        public string Timezone { get; set; }
        public Database[] Databases { get; set; }
        public long DatabaseInstanceId { get; set; }
        public long DefaultDatabaseId { get; set; }
        public string Version { get; set; }
        public string[] CustomerEditions { get; set; }
        public string SessionId { get; set; }
        public long DefaultOwnOrgId { get; set; }
        public string AuthenticityToken { get; set; }
        public string IanaTimezone { get; set; }
        public string ServiceUrl { get; set; }
        public Dictionary<string, long> MyQueues { get; set; }
        public Organisation[] OwnOrganisations { get; set; }
        public long UserId { get; set; }
        public string PersonName { get; set; }
        public long LogicalDatabaseId { get; set; }
        public string Language { get; set; }
        public string DatabaseName { get; set; }
        public string DefaultCurrency { get; set; }
        public long ApiVersion { get; set; }
    }

    [JsonObject(NamingStrategyType = typeof(Newtonsoft.Json.Serialization.SnakeCaseNamingStrategy))]
    public class Database
    {
        public string Name { get; set; }
        public string CustomerName { get; set; }
        /// <summary>
        /// This date string is parsed by the custom converter rather than by the serializer's
        /// default date handling.
        /// </summary>
        [JsonConverter(typeof(WorkbooksDateTimeStringConverter))]
        public DateTime CreatedAt { get; set; }
        public long Id { get; set; }
    }

    [JsonObject(NamingStrategyType = typeof(Newtonsoft.Json.Serialization.SnakeCaseNamingStrategy))]
    public class Organisation
    {
        public string[] Currencies { get; set; }
        public string Name { get; set; }
        public long Id { get; set; }
    }

    [JsonObject(NamingStrategyType = typeof(Newtonsoft.Json.Serialization.SnakeCaseNamingStrategy))]
    class RecordTypeMetadata
    {
        public string ControllerPath { get; set; }
        public string ClassName { get; set; }
        public string HumanClassName { get; set; }
        public string HumanClassNamePlural { get; set; }
        public FieldMetadata[] Fields { get; set; }
        public ActionMetadata[] Actions { get; set; }
        public string InstancesDescribedBy { get; set; }

        /// <summary>
        /// These properties are internal with private setters, so the serializer's default contract
        /// does not populate them from JSON. SetCustomFields is the only code here that assigns
        /// them.
        /// </summary>
        internal CustomField[] CustomPhoneFields { get; private set; }
        internal CustomField[] CustomEmailFields { get; private set; }

        /// <summary>
        /// Filters on an exact, case-sensitive DataType match, and fields of any other type are
        /// dropped. For example, inputs typed phone_link, email_link and text give one phone field
        /// and one email field. Calling this again replaces both arrays. A null argument makes
        /// Where throw.
        /// </summary>
        internal void SetCustomFields(CustomField[] fields)
        {
            CustomPhoneFields = fields.Where(f => f.DataType == "phone_link").ToArray();
            CustomEmailFields = fields.Where(f => f.DataType == "email_link").ToArray();
        }
    }

    [JsonObject(NamingStrategyType = typeof(Newtonsoft.Json.Serialization.SnakeCaseNamingStrategy))]
    class CustomField
    {
        public string ResourceType { get; set; }
        public bool Required { get; set; }
        public string DataType { get; set; }
        public string DefaultValueEmailLink { get; set; }
        public string ValueColumnName { get; set; }
        public bool ReadOnly { get; set; }
        public string Name { get; set; }
        public string DefaultValuePhoneLink { get; set; }
    }

    [JsonObject(NamingStrategyType = typeof(Newtonsoft.Json.Serialization.SnakeCaseNamingStrategy))]
    class CustomRecordType
    {
        public string RouteSuffix { get; set; }
        public string Name { get; set; }
        public string NamePlural { get; set; }
        public string ResourceType { get; set; }
    }

    [JsonObject(NamingStrategyType = typeof(Newtonsoft.Json.Serialization.SnakeCaseNamingStrategy))]
    class ActionMetadata
    {
        public bool Permitted { get; set; }
        public string Action { get; set; }
    }

    [JsonObject(NamingStrategyType = typeof(Newtonsoft.Json.Serialization.SnakeCaseNamingStrategy))]
    class FieldMetadata
    {
        /// <summary>
        /// An explicit key is needed here because the JSON spells it is_createable, while the
        /// naming strategy would map IsCreatable to is_creatable and never bind it.
        /// </summary>
        [JsonProperty("is_createable")]
        public bool IsCreatable { get; set; }
        public bool Required { get; set; }
        public string Name { get; set; }
        public string Title { get; set; }
        public string DefaultValue { get; set; }
        public bool IsFilterable { get; set; }
        public string Visibility { get; set; }
    }

    /// <summary>
    /// The caller chooses T, so one wrapper parses any payload shape in Data alongside the shared
    /// success and failure fields.
    /// </summary>
    [JsonObject(NamingStrategyType = typeof(Newtonsoft.Json.Serialization.SnakeCaseNamingStrategy))]
    class GetResponse<T>
    {
        public bool Success { get; set; }
        public string[] Failures { get; set; }
        public string FailureMessage { get; set; }
        public string Version { get; set; }
        public string FailureReason { get; set; }
        public T Data { get; set; }
        public long Total { get; set; }
    }

    [JsonObject(NamingStrategyType = typeof(Newtonsoft.Json.Serialization.SnakeCaseNamingStrategy))]
    class PutResponse
    {
        public bool Success { get; set; }
        /// <summary>
        /// Defaults to an empty array, so a reply that omits the key needs no null check. An
        /// explicit null in the JSON still overwrites this default.
        /// </summary>
        public string[] Failures { get; set; } = Array.Empty<string>();
        /// <summary>
        /// Affected records stay as untyped JObject instances, so each caller reads whatever keys
        /// it needs.
        /// </summary>
        public JObject[] AffectedObjects { get; set; }
    }
}
