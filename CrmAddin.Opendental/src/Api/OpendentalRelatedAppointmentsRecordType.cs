/*
 * Describes patient appointments as related activity records, using AptNum for the title,
 * ProcDescript for the description, AptStatus as an extra field and DateTStamp as the date shown.
 */
using System.Collections.Generic;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Core;

namespace CrmAddin.Opendental.Api
{
    internal class OpendentalRelatedAppointmentsRecordType : OpendentalRelatedDataType
    {
        protected override CrmRelatedRecordFieldDescriptor[] Fields { get; } =
            new[]
            {
                new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Title, "Id", "AptNum"),
                new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Icon, "Placeholder", "Placeholder"),
                new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Description, "Activity Name", "ProcDescript"),
                new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Other,"Status","AptStatus"),
                new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.DateTime,"Created At","DateTStamp") // See: https://helpdesk.opendental.com/opendentalsupport/index.php?threadid=3150
            };

        /// <summary>
        /// The id is a path querying appointments by PatNum, with ":id" left as a token. The name
        /// "Appointment" makes titles read "Appointment/{AptNum}" and selects the "Appointment"
        /// image.
        /// </summary>
        internal OpendentalRelatedAppointmentsRecordType(OpendentalAddin addin) : base(addin, "appointments?PatNum=:id", "Appointment", RelatedDataKind.Activity) { }
    }
}
