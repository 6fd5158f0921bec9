/*
 * Describes the rental-traffic related records: which JSON fields fill the id, image, title and
 * text, which endpoint to call, and the request template sent to it.
 */
using CrmAddin.Common;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Logging;

namespace CrmAddin.Ratio.Api
{
    internal class RatioRelatedRentalTrafficRecordType : RatioRelatedDataType
    {
        #region Private Fields

        /// <summary>
        /// The id comes from vorgang, so with the base prefix a row whose vorgang is 4711 gets the
        /// id Rental Traffic/4711. The JSON name of the image entry is unused, because the base
        /// returns an addin image for that field.
        /// </summary>
        protected override CrmRelatedRecordFieldDescriptor[] Fields { get; } = {
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Id, "Id", "vorgang"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Image, "Placeholder", "Placeholder"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Title, "Destination", "ziel"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Text, "Date", "von")};


        public override bool SupportsShow => false;

        #endregion

        #region Construction
        public override string Endpoint { get; } = "anmietverkehr/find-vorgaenge";

        /// <summary>
        /// Requests four document kinds, sorted by vorgang in descending order, with at most ten
        /// rows. The :id, :datefrom and :dateto values are literal tokens in this text.
        /// </summary>
        public override string Request { get; } = @"{
            ""vart"": ""ANGEBOT,AUFTRAG,FAHRTAUFTRAG,ERECHNUNG"",
            ""kunde"": "":id"",
            ""von"": "":datefrom"",
            ""bis"": "":dateto"",
            ""referenzfeld"": ""ANMIET.ERSTELLT"",
            ""nr"": """",
            ""vorgang"": """",   
            ""orderby"": [
              {
                ""field"": ""vorgang"",
                ""sort"": ""desc""
              }
            ],
            ""limit"": ""10"",
            ""relations"": {}
          }";

        /// <summary>
        /// Passes the id vorgaenge and the name Rental Traffic to the base. The name also sets the
        /// id prefix and the image name used in GetFieldValue.
        /// </summary>
        internal RatioRelatedRentalTrafficRecordType(RatioAddin addin) : base(addin, "vorgaenge", "Rental Traffic", RelatedDataKind.ActivityChild)
        {
        }

        #endregion
    }
}
