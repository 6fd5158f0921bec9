/*
 * Maps an Odoo record's name, web, contact and address fields onto CRM entity properties named
 * after those fields, with every property deserialized through OdooConvertFalseToDefault.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.Odoo.Model
{
    public class CompanyEntity : CrmEntity
    {
        [JsonConverter(typeof(Odoo.JsonRpc.OdooConvertFalseToDefault<string>))]
        public string name { get; set; }

        [JsonConverter(typeof(Odoo.JsonRpc.OdooConvertFalseToDefault<string>))]
        public string website { get; set; }

        [JsonConverter(typeof(Odoo.JsonRpc.OdooConvertFalseToDefault<string>))]
        public string logo_web { get; set; }

        [JsonConverter(typeof(Odoo.JsonRpc.OdooConvertFalseToDefault<string>))]
        public string email { get; set; }

        [JsonConverter(typeof(Odoo.JsonRpc.OdooConvertFalseToDefault<string>))]
        public string mobile { get; set; }

        [JsonConverter(typeof(Odoo.JsonRpc.OdooConvertFalseToDefault<string>))]
        public string phone { get; set; }

        [JsonConverter(typeof(Odoo.JsonRpc.OdooConvertFalseToDefault<string>))]
        public string street { get; set; }

        [JsonConverter(typeof(Odoo.JsonRpc.OdooConvertFalseToDefault<string>))]
        public string street2 { get; set; }

        [JsonConverter(typeof(Odoo.JsonRpc.OdooConvertFalseToDefault<string>))]
        public string city { get; set; }

        /// <summary>
        /// Odoo returns many-to-one fields such as state_id as an id and display-name pair, so the
        /// value is kept as an untyped list.
        /// </summary>
        [JsonConverter(typeof(Odoo.JsonRpc.OdooConvertFalseToDefault<object[]>))]
        public IReadOnlyList<object> state_id { get; set; }

        [JsonConverter(typeof(Odoo.JsonRpc.OdooConvertFalseToDefault<string>))]
        public string zip { get; set; }

        [JsonConverter(typeof(Odoo.JsonRpc.OdooConvertFalseToDefault<object[]>))]
        public IReadOnlyList<object> country_id { get; set; }

        /// <summary>
        /// The literal tag equals nameof(CompanyEntity), which is the form ApplicantEntity uses;
        /// ApplicantModel compares parsed id tags against class names in the same way.
        /// </summary>
        public long id { set => SetId(OdooAddin.AssembleId("CompanyEntity", value)); }
    }
}
