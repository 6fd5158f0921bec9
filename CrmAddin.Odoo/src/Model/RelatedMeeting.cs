/*
 * Holds one Odoo calendar meeting read from JSON and turns it into a related-data record, dated by
 * Start and titled by Name. Snake-case naming maps properties to server fields, such as ShowAs to
 * show_as and VideocallLocation to videocall_location.
 */
namespace CrmAddin.Odoo.Model
{
    using System;
    using System.Linq;
    using CrmAddin.Common;
    using CrmAddin.Odoo.JsonRpc;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Serialization;
    using IXRIRIX.Common.CrmAddin;

    [JsonObject(NamingStrategyType = typeof(SnakeCaseNamingStrategy))]
    internal class RelatedMeeting : CrmRelatedEntity
    {
        public bool Allday { get; set; }

        public object[] CategIds { get; set; }

        public string Description { get; set; }

        public double Duration { get; set; }

        public long Id { get; set; }

        /// <summary>
        /// Odoo sends false for empty text fields, so these string properties read that value
        /// through OdooConvertFalseToDefault&lt;string&gt; instead of as a plain string.
        /// </summary>
        [JsonConverter(typeof(OdooConvertFalseToDefault<string>))]
        public string Location { get; set; }

        [JsonConverter(typeof(OdooConvertFalseToDefault<string>))]
        public string Name { get; set; }

        public string Privacy { get; set; }

        public bool Recurrency { get; set; }

        public string ShowAs { get; set; }

        public DateTime Start { get; set; }

        public DateTime Stop { get; set; }

        [JsonConverter(typeof(OdooConvertFalseToDefault<string>))]
        public string VideocallLocation { get; set; }

        /// <summary>
        /// The icon depends on ShowAs and Description is reduced to plain text. Every public
        /// property of the runtime type, inherited ones included, is handed over by name.
        /// </summary>
        public override RelatedDataRecord GetRelatedDataRecord(RelatedDataRecordType rdrt)
        {
            HtmlHelper.TryGetTextFromHtml(Description, out var text);
            return new RelatedDataRecord(
                            rdrt,
                            OdooAddin.AssembleId(nameof(RelatedMeeting), Id),
                            OdooAddin.GetImage("Meeting", ShowAs),
                            Start,
                            Name,
                            text,
                            GetType().GetProperties().ToDictionary(p => p.Name, p => p.GetValue(this))
                            );
        }
    }
}
