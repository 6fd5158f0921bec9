/*
 * Incoming update for one chat id, carrying an optional composing notice and an optional new
 * message that Chat.Update applies.
 */
using System;

namespace IXRIRIX.Common.Device
{
    public class ChatInfo
    {
        public ChatInfo(string chatId)
        {
            this.ChatId = chatId;
        }

        public class MessageInfo
        {
            public MessageInfo(string messageId, string body)
            {
                MessageId = messageId;
                Body = body;
            }

            public string MessageId { get; }

            public string Body { get; }

            public string Sender { get; set; }

            /// <summary>
            /// Defaults to the time this MessageInfo was built; set it to keep a different time.
            /// </summary>
            public DateTime UtcTime { get; set; } = DateTime.UtcNow;
        }

        public class ComposingInfo
        {
            public ComposingInfo(string sender, bool isComposing)
            {
                Sender = sender;
                IsComposing = isComposing;
            }

            public string Sender { get; }

            public bool IsComposing { get; }
        }

        /// <summary>
        /// Null when the update has no composing change.
        /// </summary>
        public ComposingInfo Composing { get; set; }

        /// <summary>
        /// Null when no message arrived.
        /// </summary>
        public MessageInfo Message { get; set; }

        public string ChatId { get; }
    }
}
