/*
 * Describes appointments as an activity kind of related record, mapping id, status, appointment
 * type text and start time from each appointment's JSON.
 */
using Newtonsoft.Json.Linq;
using System;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Core;

namespace CrmAddin.ModMed.Api
{
    internal class ModMedRelatedActivityRecordType : ModMedRelatedDataType
    {
        /// <summary>
        /// The Icon path is never read, because ModMedRelatedDataType returns an image for Icon
        /// fields before any lookup.
        /// </summary>
        protected override CrmRelatedRecordFieldDescriptor[] Fields { get; } = new CrmRelatedRecordFieldDescriptor[]
        {
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Id, "Id", "id"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Icon, "Placeholder", "Placeholder"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Title, "Appointment Type", "appointmentType.text"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Other, "Status", "status"),
            new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.DateTime, "Appointment Date", "start"),
        };

        public override bool SupportsShow => true;

        internal ModMedRelatedActivityRecordType(ModMedAddin addin) : base(addin, "Appointment", "Appointment", RelatedDataKind.Activity)
        {
        }
    }
}
