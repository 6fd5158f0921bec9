/*
 * Capabilities a subscription can request: three notification kinds and three actions.
 */
using System;

namespace Altatec.TransactionIM.Client.Common
{
    [Serializable]
    public enum SubscriptionItem
    {
        NotifyOnPatientChanged,
        NotifyOnModuleChanged,
        NotifyOnSessionStatusChanged,
        SwapPatient,
        SwapModule,
        Delete
    }
}
