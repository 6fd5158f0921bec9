/*
 * A patient reference: a token string whose meaning depends on PatientIdentificationType.
 */
using System;

namespace Altatec.TransactionIM.Client.Common
{
    [Serializable]
    public class PatientIdentifier
    {
        public string PatientIdentifierToken { get; set; }

        public PatientIdentificationType PatientIdentificationType { get; set; }
    }
}
