/*
 * How a PatientIdentifier's token is read: as an internal Guid or as an NHS number.
 */
using System;

namespace Altatec.TransactionIM.Client.Common
{
    [Serializable]
    public enum PatientIdentificationType
    {
        InternalGuid,
        NhsNumber
    }
}
