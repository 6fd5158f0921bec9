/*
 * Pairs an encrypted payload with its BroadcastType, which travels unencrypted alongside it.
 */
namespace Altatec.TransactionIM.Client.Common.Broadcast
{
    public class Notification
    {
        public byte[] EncryptedNotification;

        public BroadcastType BroadcastType { get; set; }
    }
}
