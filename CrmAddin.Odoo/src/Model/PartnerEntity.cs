/*
 * Holds one Odoo partner row as read through JSON-RPC: every text and relation field passes
 * through OdooConvertFalseToDefault, and the write-only id setter turns the numeric id into this
 * entity's combined identifier.
 */
using CrmAddin.Odoo.JsonRpc;
using Newtonsoft.Json;
using System.Collections.Generic;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.Odoo.Model
{
    public class PartnerEntity : CrmEntity
    {
        [JsonConverter(typeof(OdooConvertFalseToDefault<string>))] public string street { get; set; }
        [JsonConverter(typeof(OdooConvertFalseToDefault<string>))] public string street2 { get; set; }
        [JsonConverter(typeof(OdooConvertFalseToDefault<string>))] public string city { get; set; }
        /// <summary>
        /// Relation fields are converted as object[] and exposed as a read-only list, which an
        /// array satisfies.
        /// </summary>
        [JsonConverter(typeof(OdooConvertFalseToDefault<object[]>))] public IReadOnlyList<object> state_id { get; set; }
        [JsonConverter(typeof(OdooConvertFalseToDefault<string>))] public string zip { get; set; }
        [JsonConverter(typeof(OdooConvertFalseToDefault<object[]>))] public IReadOnlyList<object> country_id { get; set; }
        [JsonConverter(typeof(OdooConvertFalseToDefault<string>))] public string name { get; set; }
        [JsonConverter(typeof(OdooConvertFalseToDefault<string>))] public string company_name { get; set; }
        [JsonConverter(typeof(OdooConvertFalseToDefault<string>))] public string company_type { get; set; }
        [JsonConverter(typeof(OdooConvertFalseToDefault<string>))] public string function { get; set; }
        [JsonConverter(typeof(OdooConvertFalseToDefault<string>))] public string email { get; set; }
        [JsonConverter(typeof(OdooConvertFalseToDefault<string>))] public string comment { get; set; }
        [JsonConverter(typeof(OdooConvertFalseToDefault<string>))] public string phone { get; set; }
        [JsonConverter(typeof(OdooConvertFalseToDefault<string>))] public string mobile { get; set; }
        [JsonConverter(typeof(OdooConvertFalseToDefault<string>))] public string image_128 { get; set; }
        [JsonConverter(typeof(OdooConvertFalseToDefault<string>))] public string website { get; set; }
        /// <summary>
        /// This is the only field without the converter, so a JSON false here is read as an
        /// ordinary boolean.
        /// </summary>
        public bool is_company { get; set; }
        [JsonConverter(typeof(OdooConvertFalseToDefault<string>))] public string parent_name { get; set; }

        /// <summary>
        /// The incoming number is combined with the type name PartnerEntity by AssembleId and
        /// stored through SetId. With no getter, serializing this object writes no id from this
        /// property.
        /// </summary>
        public long id { set => SetId(OdooAddin.AssembleId(nameof(PartnerEntity), value)); }
    }
}
