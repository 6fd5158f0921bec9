/*
 * Holds a crm.lead row read from Odoo and maps it into a RelatedDataRecord. The snake-case naming
 * ties each property to an Odoo field, such as ExpectedRevenue to expected_revenue.
 */
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using IXRIRIX.Common.CrmAddin;
using CrmAddin.Odoo.JsonRpc;

namespace CrmAddin.Odoo.Model
{
    [JsonObject(NamingStrategyType = typeof(SnakeCaseNamingStrategy))]
    internal class RelatedOpportunity : CrmRelatedEntity
    {
        public long Id { get; set; }
        public bool Active { get; set; }
        /// <summary>
        /// Both date properties are read through OdooConvertFalseToDefault, since Odoo sends false
        /// rather than a date for an empty date field.
        /// </summary>
        [JsonConverter(typeof(OdooConvertFalseToDefault<System.DateTime>))]
        public System.DateTime DateOpen { get; set; }
        [JsonConverter(typeof(OdooConvertFalseToDefault<System.DateTime>))]
        public System.DateTime DateClosed { get; set; }
        public string DisplayName { get; set; }
        public string Name { get; set; }
        public decimal ExpectedRevenue { get; set; }
        /// <summary>
        /// Odoo returns a many2one field such as stage_id as an array of the id and the display
        /// name, so it is kept as object[].
        /// </summary>
        public object[] StageId { get; set; }

        public override RelatedDataRecord GetRelatedDataRecord(RelatedDataRecordType rdrt)
        {
            // DateOpen becomes the record date and Name becomes the secondary text. Every public
            // property, StageId included, is copied into the detail dictionary through reflection.
            return new RelatedDataRecord(rdrt, OdooAddin.AssembleId("RelatedOpportunity", Id), OdooAddin.GetImage("Opportunity", ""), DateOpen, DisplayName, Name, GetType().GetProperties().ToDictionary(p => p.Name, p => p.GetValue(this)));
        }
    }
}
