/*
 * Holds a res.partner row read from Odoo and turns it into a RelatedDataRecord for display.
 */
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using IXRIRIX.Common.CrmAddin;

namespace CrmAddin.Odoo.Model
{
    /// <summary>
    /// The snake-case strategy maps DisplayName to display_name, so property names must follow the
    /// Odoo field names.
    /// </summary>
    [JsonObject(NamingStrategyType = typeof(SnakeCaseNamingStrategy))]
    internal class RelatedContact : CrmRelatedEntity
    {
        public long Id { get; set; }
        public string Comment { get; set; }
        public string DisplayName { get; set; }
        public string Type { get; set; }

        public override RelatedDataRecord GetRelatedDataRecord(RelatedDataRecordType rdrt)
        {
            // The record gets the "RelatedContact" id prefix, an image chosen by Type, and no
            // date. Every public property is added by name, read through reflection.
            return new RelatedDataRecord(rdrt, OdooAddin.AssembleId("RelatedContact", Id), OdooAddin.GetImage("Contact", Type), default, DisplayName, Comment, GetType().GetProperties().ToDictionary(p => p.Name, p => p.GetValue(this)));
        }
    }
}
