// Stand-in for the Lync client SDK's conversations and their audio modality (Microsoft.Lync.Model.Conversation,
// .AudioVideo, .Extensibility, Microsoft.Office.Uc): state changes raise the SDK's events as the client would.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Lync.Model.Conversation.AudioVideo;

namespace Microsoft.Lync.Model.Conversation
{
    public enum ModalityTypes { AudioVideo }
    public enum ConversationProperty { Id }
    public enum TransferOptions { None }
    public enum ModalityDisconnectReason { None }
    public enum ModalityState { Invalid, Disconnected, Connecting, Notified, Connected, Undefined, Initializing, RemotelyHeld, LocallyHeld, LocallyBeingHeld, Resuming }

    public class ModalityStateChangedEventArgs : EventArgs
    {
        internal ModalityStateChangedEventArgs(ModalityState oldState, ModalityState newState)
        {
            OldState = oldState;
            NewState = newState;
        }

        public ModalityState OldState { get; }
        public ModalityState NewState { get; }
    }

    public class ConversationManagerEventArgs : EventArgs
    {
        internal ConversationManagerEventArgs(Conversation conversation)
        {
            Conversation = conversation;
        }

        public Conversation Conversation { get; }
    }

    public class Participant
    {
        internal Participant(Contact contact, bool isSelf)
        {
            Contact = contact;
            IsSelf = isSelf;
        }

        public bool IsSelf { get; }
        public Contact Contact { get; }
    }

    public class ConversationManager
    {
        private readonly List<Conversation> _conversations = new List<Conversation>();

        public event EventHandler<ConversationManagerEventArgs> ConversationAdded;
        public event EventHandler<ConversationManagerEventArgs> ConversationRemoved;

        public IList<Conversation> Conversations
        {
            get { lock (_conversations) return _conversations.ToList(); }
        }

        internal Conversation Add(Self self, Contact remote, bool incoming)
        {
            var c = new Conversation(this, self, remote, incoming);
            lock (_conversations) _conversations.Add(c);
            ConversationAdded?.Invoke(this, new ConversationManagerEventArgs(c));
            return c;
        }

        internal void Remove(Conversation c)
        {
            lock (_conversations)
                if (!_conversations.Remove(c)) return;
            ConversationRemoved?.Invoke(this, new ConversationManagerEventArgs(c));
        }
    }

    public class Conversation
    {
        private readonly ConversationManager _manager;

        internal Conversation(ConversationManager manager, Self self, Contact remote, bool incoming)
        {
            _manager = manager;
            Participants = new List<Participant> { new Participant(self.Contact, true), new Participant(remote, false) };
            Properties = new Dictionary<ConversationProperty, object> { { ConversationProperty.Id, Guid.NewGuid().ToString() } };
            InnerObject = new Microsoft.Office.Uc.ConversationClass(incoming ? Microsoft.Office.Uc.ConversationDirection.Incoming : Microsoft.Office.Uc.ConversationDirection.Outgoing);
            Modalities = new Dictionary<ModalityTypes, Modality> { { ModalityTypes.AudioVideo, new AVModality(this, incoming ? ModalityState.Notified : ModalityState.Connecting) } };
        }

        public IList<Participant> Participants { get; }
        public IDictionary<ConversationProperty, object> Properties { get; }
        public IDictionary<ModalityTypes, Modality> Modalities { get; }
        public object InnerObject { get; }

        public void End()
        {
            Modalities[ModalityTypes.AudioVideo].SetState(ModalityState.Disconnected);
            _manager.Remove(this);
        }
    }

    public class Modality
    {
        internal Modality(Conversation conversation, ModalityState state)
        {
            Conversation = conversation;
            State = state;
        }

        public Conversation Conversation { get; }
        public ModalityState State { get; private set; }
        // Where the call was transferred to, if it was.
        public string TransferredTo { get; private set; }
        public event EventHandler<ModalityStateChangedEventArgs> ModalityStateChanged;

        internal void SetState(ModalityState state)
        {
            var old = State;
            if (old == state) return;
            State = state;
            ModalityStateChanged?.Invoke(this, new ModalityStateChangedEventArgs(old, state));
        }

        public void Accept() => SetState(ModalityState.Connected);

        public IAsyncResult BeginHold(AsyncCallback callback, object state)
        {
            SetState(ModalityState.LocallyHeld);
            return Apm.Done(callback, state);
        }

        public void EndHold(IAsyncResult result)
        {
        }

        public IAsyncResult BeginRetrieve(AsyncCallback callback, object state)
        {
            SetState(ModalityState.Connected);
            return Apm.Done(callback, state);
        }

        public void EndRetrieve(IAsyncResult result)
        {
        }

        public IAsyncResult BeginTransfer(Contact contact, TransferOptions options, AsyncCallback callback, object state)
        {
            TransferredTo = contact?.Uri;
            return Apm.Done(callback, state);
        }

        public void EndTransfer(out ModalityState targetState, out IList<string> contextProperties, IAsyncResult result)
        {
            targetState = ModalityState.Disconnected;
            contextProperties = new List<string>();
        }

        public IAsyncResult BeginDisconnect(ModalityDisconnectReason reason, AsyncCallback callback, object state)
        {
            SetState(ModalityState.Disconnected);
            return Apm.Done(callback, state);
        }

        public void EndDisconnect(IAsyncResult result)
        {
        }
    }
}

namespace Microsoft.Lync.Model.Conversation.AudioVideo
{
    public class AudioChannel
    {
        // The tones sent on the call.
        public string Tones { get; private set; } = "";

        public IAsyncResult BeginSendDtmf(string tones, AsyncCallback callback, object state)
        {
            Tones += tones;
            return Apm.Done(callback, state);
        }

        public void EndSendDtmf(IAsyncResult result)
        {
        }
    }

    public class AVModality : Modality
    {
        internal AVModality(Conversation conversation, ModalityState state) : base(conversation, state)
        {
        }

        public AudioChannel AudioChannel { get; } = new AudioChannel();
    }
}

namespace Microsoft.Lync.Model.Extensibility
{
    public enum AutomationModalities { Audio = 1 }
    public enum AutomationModalitySettings { }

    public class ConversationWindow
    {
        internal ConversationWindow(Microsoft.Lync.Model.Conversation.Conversation conversation)
        {
            Conversation = conversation;
        }

        public Microsoft.Lync.Model.Conversation.Conversation Conversation { get; }
    }

    public class Automation
    {
        private readonly LyncClient _client;

        internal Automation(LyncClient client)
        {
            _client = client;
        }

        // Starts an audio call to the first participant; it is connecting until the far end answers.
        public IAsyncResult BeginStartConversation(AutomationModalities modalities, IEnumerable<string> participants, IEnumerable<KeyValuePair<AutomationModalitySettings, object>> settings, AsyncCallback callback, object state)
        {
            var c = _client.ConversationManager.Add(_client.Self, new Contact(participants.First(), null), false);
            return Apm.Done(callback, state, new ConversationWindow(c));
        }

        public ConversationWindow EndStartConversation(IAsyncResult result) => (ConversationWindow)((System.Threading.Tasks.Task<object>)result).Result;
    }
}

namespace Microsoft.Office.Uc
{
    public enum ConversationDirection { Incoming, Outgoing }

    public class ConversationClass
    {
        internal ConversationClass(ConversationDirection direction)
        {
            Direction = direction;
        }

        public ConversationDirection Direction { get; }
    }
}
