/*
 * Maps one Odoo hr.applicant record, as read by Newtonsoft.Json, onto CRM entity properties named
 * after the Odoo fields. The write-only id is tagged with the class name through
 * OdooAddin.AssembleId, and the Id search in ApplicantModel accepts only ids that carry that tag.
 */
using Newtonsoft.Json;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.Odoo.Model
{
    public class ApplicantEntity : CrmEntity
    {
        /// <summary>User-visible name. (readonly)</summary>
        public string name { get; set; } = "";

        /// <summary>Optional</summary>
        public string partner_name { get; set; }

        /// <summary>
        /// email_from, description, partner_phone and partner_mobile are read through
        /// OdooConvertFalseToDefault, while name and partner_name are not.
        /// </summary>
        [JsonConverter(typeof(JsonRpc.OdooConvertFalseToDefault<string>))]
        /// <summary>Optional</summary>
        public string email_from { get; set; }

        [JsonConverter(typeof(JsonRpc.OdooConvertFalseToDefault<string>))]
        /// <summary>Optional</summary>
        public string description { get; set; }

        [JsonConverter(typeof(JsonRpc.OdooConvertFalseToDefault<string>))]
        /// <summary>Optional</summary>
        public string partner_phone { get; set; }

        [JsonConverter(typeof(JsonRpc.OdooConvertFalseToDefault<string>))]
        /// <summary>Optional</summary>
        public string partner_mobile { get; set; }

        /// <summary>PK</summary>
        public long id { set => SetId(OdooAddin.AssembleId(nameof(ApplicantEntity), value)); }
    }
}
