/*
 * Holds one Odoo activity read from JSON and turns it into a related-data record for the add-in.
 * The snake-case naming strategy maps each property to its server field, e.g. DateDeadline to
 * date_deadline.
 */
using System;
using System.Linq;
using CrmAddin.Common;
using CrmAddin.Odoo.JsonRpc;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Graphics.Default;
using IXRIRIX.Common.Graphics.Primitives;

namespace CrmAddin.Odoo.Model
{
    [JsonObject(NamingStrategyType = typeof(SnakeCaseNamingStrategy))]
    internal class RelatedActivity : CrmRelatedEntity
    {
        public string ActivityCategory { get; set; }
        public object[] ActivityTypeId { get; set; }
        public DateTime DateDeadline { get; set; }
        public string DisplayName { get; set; }
        public string Icon { get; set; }
        public long Id { get; set; }
        public string Note { get; set; }
        public string State { get; set; }
        public string Summary { get; set; }

        /// <summary>
        /// The id is built from the class name and Id, the icon is chosen by State, and the
        /// deadline becomes the record date. Note is reduced to plain text without checking whether
        /// the conversion succeeded. Every public property is also passed on by name.
        /// </summary>
        public override RelatedDataRecord GetRelatedDataRecord(RelatedDataRecordType rdrt)
        {
            HtmlHelper.TryGetTextFromHtml(Note, out var text);

            return new RelatedDataRecord(
                              rdrt,
                              OdooAddin.AssembleId(nameof(RelatedActivity), Id),
                              OdooAddin.GetImage("Activity", State),
                              DateDeadline,
                              DisplayName,
                              text,
                              GetType().GetProperties().ToDictionary(p => p.Name, p => p.GetValue(this))
                              );
        }
    }
}
