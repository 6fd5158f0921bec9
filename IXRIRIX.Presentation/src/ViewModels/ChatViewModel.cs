/*
 * Keeps a bindable summary of a ChatModel in step with the model: its display name, unread count,
 * last message time and validity. The constructor subscribes to the model's Updated event, which
 * reruns Update through UiContext. It also calls Update once, so the properties are filled before
 * any event fires. Equality and the hash code both use the chat Id, so two view models for the
 * same chat compare equal.
 */
using System;
using System.Linq;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Common.Platform;
using IXRIRIX.Domain.EventArgs;
using IXRIRIX.Domain.Models;

namespace IXRIRIX.Presentation.ViewModels
{
    public class ChatViewModel : ViewModel
    {
        private bool _isValid;
        private int _unreadCount;
        private string _displayName;
        private DateTime _lastMessageUtcTime = DateTime.MinValue;

        public ChatModel ChatModel { get; }

        public ChatViewModel(ChatModel chat)
        {
            ChatModel = chat;
            IsGroupChat = chat.IsGroupChat;
            Id = chat.Id;
            // The handler captures this view model, so the ChatModel keeps it reachable for as
            // long as the subscription lives.
            chat.Updated += (sender, args) => UiContext.Execute(Update);
            Update();
        }

        public override int GetHashCode()
        {
            return ChatModel.Id.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            var chatViewModel =
                obj as ChatViewModel;
            return chatViewModel != null && ChatModel.Id.Equals(chatViewModel.ChatModel.Id);
        }

        public bool IsGroupChat { get; }
        public string Id { get; }

        public bool IsValid
        {
            get { return _isValid; }
            private set { SetField(ref _isValid, value, nameof(IsValid)); }
        }

        public int UnreadCount
        {
            get { return _unreadCount; }
            private set { SetField(ref _unreadCount, value, nameof(UnreadCount)); }
        }

        public string DisplayName
        {
            get { return _displayName; }
            private set { SetField(ref _displayName, value, nameof(DisplayName)); }
        }

        public DateTime LastMessageUtcTime
        {
            get { return _lastMessageUtcTime; }
            private set { SetField(ref _lastMessageUtcTime, value, nameof(LastMessageUtcTime)); }
        }

        private void Update()
        {
            // History and the other model fields are read under the model's SyncRoot, so these
            // reads do not interleave with other code that holds the same lock.
            lock (ChatModel.SyncRoot)
            {
                // A group chat without a subject falls through to the peer's contact name. When
                // that name is null or empty, the chat Id is shown instead.
                if (ChatModel.IsGroupChat && !string.IsNullOrEmpty(ChatModel.Subject))
                {
                    DisplayName = ChatModel.Subject;
                }
                else
                {
                    var displayName = ChatModel.Peer?.Contact?.DisplayName;
                    DisplayName = string.IsNullOrEmpty(displayName) ? ChatModel.Id : displayName;
                }
                UnreadCount = ChatModel.History.Count(s => !s.IsRead);

                // Max throws on an empty sequence, so an empty history gives DateTime.MinValue
                // instead.
                LastMessageUtcTime = ChatModel.History.Any() ? ChatModel.History.Max(l => l.UtcTime) : DateTime.MinValue;
                IsValid = ChatModel.IsValid;
            }
        }
    }
}
