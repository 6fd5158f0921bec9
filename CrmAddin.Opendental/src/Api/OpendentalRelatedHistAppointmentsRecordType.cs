/*
 * Describes historical appointment entries as related activities, titled by HistApptNum, with two
 * description fields (AptStatus and Note) and AptDateTime as the date shown.
 */
using System.Collections.Generic;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Core;

namespace CrmAddin.Opendental.Api
{
    internal class OpendentalRelatedHistAppointmentsRecordType : OpendentalRelatedDataType
    {
        protected override CrmRelatedRecordFieldDescriptor[] Fields { get; } =
            new[]
            {
                new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Title, "Id", "HistApptNum"),
                new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Icon, "Placeholder", "Placeholder"),
                new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Description,"AptStatus","AptStatus"),
                new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Description,"Note","Note"),
                new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.DateTime,"AptDateTime","AptDateTime")
            };

        /// <summary>
        /// Queries histappointments by PatNum. Because the name contains a space, titles read like
        /// "Historical Appointment/57", while the icon name drops the space.
        /// </summary>
        internal OpendentalRelatedHistAppointmentsRecordType(OpendentalAddin addin) : base(addin, "histappointments?PatNum=:id", "Historical Appointment", RelatedDataKind.Activity) { }
    }
}
