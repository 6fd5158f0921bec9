/*
 * Holds one Odoo lead record as deserialized from JSON by Newtonsoft.Json, with property names
 * matching the server's field names. Each mapped field passes through OdooConvertFalseToDefault,
 * because Odoo sends false for empty fields whatever their type. Address, contact, company-name
 * and communication fields sit side by side on the one record.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.Odoo.Model
{
    public class LeadEntity : CrmEntity
    {
        [JsonConverter(typeof(JsonRpc.OdooConvertFalseToDefault<string>))]
        public new string name { get; set; } = "";

        [JsonConverter(typeof(JsonRpc.OdooConvertFalseToDefault<string>))]
        public string street { get; set; } = null;

        [JsonConverter(typeof(JsonRpc.OdooConvertFalseToDefault<string>))]
        public string street2 { get; set; } = null;

        [JsonConverter(typeof(JsonRpc.OdooConvertFalseToDefault<string>))]
        public string city { get; set; } = null;

        [JsonConverter(typeof(JsonRpc.OdooConvertFalseToDefault<string>))]
        public string zip { get; set; } = null;

        /// <summary>
        /// state_id, country_id and partner_id are many-to-one values read as [id, name] lists.
        /// </summary>
        [JsonConverter(typeof(JsonRpc.OdooConvertFalseToDefault<object[]>))]
        public IReadOnlyList<object> state_id { get; set; } = null;

        [JsonConverter(typeof(JsonRpc.OdooConvertFalseToDefault<object[]>))]
        public IReadOnlyList<object> country_id { get; set; } = null;

        [JsonConverter(typeof(JsonRpc.OdooConvertFalseToDefault<string>))]
        public string contact_name { get; set; } = null;

        [JsonConverter(typeof(JsonRpc.OdooConvertFalseToDefault<string>))]
        public string partner_name { get; set; } = null;

        [JsonConverter(typeof(JsonRpc.OdooConvertFalseToDefault<string>))]
        public string description { get; set; } = null;

        [JsonConverter(typeof(JsonRpc.OdooConvertFalseToDefault<string>))]
        public string function { get; set; } = null;

        [JsonConverter(typeof(JsonRpc.OdooConvertFalseToDefault<string>))]
        public string website { get; set; } = null;

        [JsonConverter(typeof(JsonRpc.OdooConvertFalseToDefault<object[]>))]
        public IReadOnlyList<object> partner_id { get; set; } = null;

        [JsonConverter(typeof(JsonRpc.OdooConvertFalseToDefault<string>))]
        public string type { get; set; } = null;

        [JsonConverter(typeof(JsonRpc.OdooConvertFalseToDefault<string>))]
        public string email_from { get; set; } = null;

        [JsonConverter(typeof(JsonRpc.OdooConvertFalseToDefault<string>))]
        public string phone { get; set; } = null;

        [JsonConverter(typeof(JsonRpc.OdooConvertFalseToDefault<string>))]
        public string mobile { get; set; } = null;

        /// <summary>
        /// Write-only: the id is tagged with "LeadEntity" by AssembleId before SetId stores it, so
        /// a lead id never matches the CompanyEntity check in CompanyModel's search.
        /// </summary>
        public long id { set => SetId(OdooAddin.AssembleId(nameof(LeadEntity), value)); }
    }
}
