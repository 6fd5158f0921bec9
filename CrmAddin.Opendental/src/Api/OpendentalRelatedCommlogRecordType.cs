/*
 * Describes a patient's communication log entries, shown as activities and fetched from "commlogs"
 * filtered by PatNum. The Title becomes "Comm Logs/<CommlogNum>", for example "Comm Logs/45", and
 * the icon is looked up under "CommLogs".
 */
using System;
using System.Collections.Generic;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Core;

namespace CrmAddin.Opendental.Api
{
    internal class OpendentalRelatedCommlogRecordType : OpendentalRelatedDataType
    {
        /// <summary>
        /// The Icon entry's "Placeholder" property is never read, because the base class returns
        /// the image for Icon fields. Both commType and Note show as descriptions, and either one
        /// gives null when it cannot be read.
        /// </summary>
        protected override CrmRelatedRecordFieldDescriptor[] Fields { get; } =
            new[]
            {
                new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Title, "Id", "CommlogNum"),
                new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Icon, "Placeholder", "Placeholder"),
                new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Description, "Comm Type", "commType"),
                new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.Description,"Note","Note"),
                new CrmRelatedRecordFieldDescriptor(RelatedFieldWellKnownName.DateTime,"CommDateTime","CommDateTime")
            };

        /// <summary>
        /// The display name contains a space that is removed when picking the image.
        /// </summary>
        internal OpendentalRelatedCommlogRecordType(OpendentalAddin addin) : base(addin, "commlogs?PatNum=:id", "Comm Logs", RelatedDataKind.Activity) { }
    }
}
