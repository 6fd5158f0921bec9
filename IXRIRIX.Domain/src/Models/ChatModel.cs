using System;
using System.Collections.Generic;

namespace IXRIRIX.Domain.Models
{
    // One chat with its message history; readers lock SyncRoot, writers call RaiseUpdated after a change.
    public class ChatModel
    {
        public ChatModel(string id, bool isGroupChat, PeerHubPeerModel peer = null)
        {
            Id = id;
            IsGroupChat = isGroupChat;
            Peer = peer;
        }

        public string Id { get; }

        public bool IsGroupChat { get; }

        public string Subject { get; set; }

        public PeerHubPeerModel Peer { get; set; }

        public List<ChatMessageModel> History { get; } = new List<ChatMessageModel>();

        public bool IsValid { get; set; } = true;

        public object SyncRoot { get; } = new object();

        public event EventHandler Updated;

        public void RaiseUpdated() => Updated?.Invoke(this, System.EventArgs.Empty);
    }
}
