using System;

namespace IXRIRIX.Domain.Models
{
    // One chat message; UtcTime is kept in UTC.
    public class ChatMessageModel
    {
        public ChatMessageModel(string id, string sender, string body, DateTime utcTime, string[] attachments = null)
        {
            Id = id;
            Sender = sender;
            Body = body;
            UtcTime = utcTime;
            Attachments = attachments ?? new string[0];
        }

        public string Id { get; }

        public string Sender { get; }

        public string Body { get; }

        public DateTime UtcTime { get; }

        public string[] Attachments { get; }

        public bool IsRead { get; set; }
    }
}
