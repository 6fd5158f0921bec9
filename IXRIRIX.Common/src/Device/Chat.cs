/*
 * Holds one chat's message history and the set of senders now composing, and changes them by
 * applying ChatInfo updates. Update returns what changed; the caller then hands that result to
 * RaiseUpdated to notify subscribers. Sending goes through the parent feature.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using IXRIRIX.Common.Device.Features;
using IXRIRIX.Common.EventArgs;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Misc;

namespace IXRIRIX.Common.Device
{
    public class Chat
    {
        /// <summary>
        /// Read-only copy of a received MessageInfo, linked back to the chat that holds it.
        /// </summary>
        public class Message
        {
            public Message(Chat chat, ChatInfo.MessageInfo msg)
            {
                Id = msg.MessageId;

                this.Chat = chat;
                this.UtcTime = msg.UtcTime;
                this.Body = msg.Body;
                this.Sender = msg.Sender;
            }

            public string Id { get; }

            public string Sender { get; }

            public string Body { get; }

            public DateTime UtcTime { get; }

            public Chat Chat { get; }
        }

        public event EventHandler<UpdatedEventArgs> Updated;

        public IChatFeature Parent { get; }

        public string Id { get; }

        private readonly List<Message> _history = new List<Message>();

        public IEnumerable<Message> History => _history;

        /// <summary>
        /// A set, so a sender appears at most once however many composing notices arrive.
        /// </summary>
        private readonly HashSet<string> _composings = new HashSet<string>();

        public IEnumerable<string> Composing => _composings;

        public object SyncRoot { get; } = new object();

        protected internal Chat(IChatFeature parent, string id)
        {
            this.Parent = parent;
            this.Id = id;
        }

        /// <summary>
        /// Applies the composing part and the message part of info independently; either may be
        /// null and is then skipped. It does not raise Updated.
        /// </summary>
        public virtual UpdateResult Update(ChatInfo info)
        {
            UpdateResult result = new UpdateResult();

            if (info.Composing != null)
            {
                // Add is true only for a new sender and Remove only for a present one, so a
                // repeated start or a repeated stop reports no change to Composing.
                if (info.Composing.IsComposing ? this._composings.Add(info.Composing.Sender) : this._composings.Remove(info.Composing.Sender))
                {
                    result.Add(nameof(Composing));
                }
            }
            if (info.Message != null)
            {
                this._history.Add(new Message(this, info.Message));
                result.Add(nameof(History));
            }

            return result;
        }

        /// <summary>
        /// Fires Updated only when the result from Update reports a change.
        /// </summary>
        public void RaiseUpdated(UpdateResult result)
        {

            if (result.HasUpdated)
            {
                this.Updated?.Invoke(this, new UpdatedEventArgs(result));
            }
        }

        public Task SendMessage(string message)
        {
            return Parent.SendMessage(this, message);
        }

        public Task SendComposing(bool composing)
        {
            return Parent.SendComposing(this, composing);
        }

        public override string ToString()
        {
            return Id;
        }
    }
}
