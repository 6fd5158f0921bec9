/*
 * Holds one Odoo employee record as deserialized from JSON by Newtonsoft.Json, with property names
 * matching the server's field names. Each mapped field passes through OdooConvertFalseToDefault,
 * since Odoo sends false for empty fields whatever their type. Many-to-one fields such as
 * department_id and company_id arrive as [id, name] lists.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.Odoo.Model
{
    public class EmployeeEntity : CrmEntity
    {
        [JsonConverter(typeof(JsonRpc.OdooConvertFalseToDefault<string>))]
        public string name { get; set; } = null;

        [JsonConverter(typeof(JsonRpc.OdooConvertFalseToDefault<string>))]
        public string job_title { get; set; } = null;

        [JsonConverter(typeof(JsonRpc.OdooConvertFalseToDefault<object[]>))]
        public IReadOnlyList<object> department_id { get; set; } = null;

        [JsonConverter(typeof(JsonRpc.OdooConvertFalseToDefault<object[]>))]
        public IReadOnlyList<object> company_id { get; set; } = null;

        [JsonConverter(typeof(JsonRpc.OdooConvertFalseToDefault<string>))]
        public string employee_type { get; set; } = null;

        [JsonConverter(typeof(JsonRpc.OdooConvertFalseToDefault<string>))]
        public string image_128 { get; set; } = null;

        [JsonConverter(typeof(JsonRpc.OdooConvertFalseToDefault<string>))]
        public string work_email { get; set; } = null;

        [JsonConverter(typeof(JsonRpc.OdooConvertFalseToDefault<string>))]
        public string private_email { get; set; } = null;

        [JsonConverter(typeof(JsonRpc.OdooConvertFalseToDefault<string>))]
        public string phone { get; set; } = null;

        [JsonConverter(typeof(JsonRpc.OdooConvertFalseToDefault<string>))]
        public string work_phone { get; set; } = null;

        [JsonConverter(typeof(JsonRpc.OdooConvertFalseToDefault<string>))]
        public string mobile_phone { get; set; } = null;

        [JsonConverter(typeof(JsonRpc.OdooConvertFalseToDefault<object>))]
        public long resource_id { get; set; } = 0;

        /// <summary>
        /// Write-only: the numeric id is combined with the type name by AssembleId and stored
        /// through SetId, giving the typed ids that OdooAddin.ParseId later splits back into name
        /// and number.
        /// </summary>
        public long id { set => SetId(OdooAddin.AssembleId(nameof(EmployeeEntity), value)); }
    }
}
