/*
 * Tags which BroadcastArgs subclass a notification carries.
 */
namespace Altatec.TransactionIM.Client.Common.Broadcast
{
    public enum BroadcastType
    {
        PatientChanged,
        ModuleChanged,
        SessionStatusChanged,
        SubscriberRemoved
    }
}
