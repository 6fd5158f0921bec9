/*
 * Pairs a notification identifier with an untyped payload, both fixed at construction.
 */
namespace IXRIRIX.Domain.Models
{
    public class NotificationModel
    {
        public NotificationModel(string id, object payload)
        {
            Id = id;
            Payload = payload;
        }

        public string Id { get; }

        public object Payload { get; }
    }
}
