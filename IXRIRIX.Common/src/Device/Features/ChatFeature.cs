/*
 * Keeps a per-device registry of chats keyed by chat id, guarded by a lock on the dictionary
 * itself, and raises added and removed events as entries change. Subclasses feed incoming chat
 * info through UpdateChat. It either creates and registers a chat, or applies the info to the
 * existing one under that chat's own lock. It then raises the matching notification after leaving
 * the locks. Sending, creation and membership operations are left abstract for each device type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IXRIRIX.Common.EventArgs;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Misc;
using IXRIRIX.Common.Utils;

namespace IXRIRIX.Common.Device.Features
{
    public abstract class ChatFeature : Feature, IChatFeature
    {
        /// <summary>
        /// Keyed by Chat.Id. Every access locks this dictionary, and readers receive copies or
        /// single items rather than the live collection.
        /// </summary>
        readonly Dictionary<string, Chat> _chats = new Dictionary<string, Chat>();

        protected ChatFeature(IDevice device) : base(device) { }

        public void Clear()
        {
            lock (_chats)
                _chats.Clear();
        }

        /// <summary>
        /// A new array is built under the lock on each read, so enumerating it is unaffected by
        /// later adds or removals.
        /// </summary>
        public Chat[] Chats
        {
            get
            {
                lock (_chats)
                    return _chats.Values.ToArray();
            }
        }

        public virtual Task ChangeSubject(GroupChat chat, string subject) => Task.CompletedTask;

        public event EventHandler<ChatEventArgs> ChatAdded;
        public event EventHandler<ChatEventArgs> ChatRemoved;

        /// <summary>
        /// ChatRemoved is raised only when an entry with this id was present, so removing the same
        /// chat twice fires once. The event runs outside the lock.
        /// </summary>
        public virtual Task RemoveChat(Chat chat)
        {
            bool removed;

            lock (_chats)
                removed = _chats.Remove(chat.Id);

            if (removed)
                ChatRemoved?.Invoke(this, new ChatEventArgs(chat));

            return Task.CompletedTask;
        }

        public Chat FindChat(string chatId)
        {
            lock (_chats)
                return _chats.GetValueOrDefault(chatId);
        }

        /// <summary>
        /// The chat built here is not registered; only UpdateChat adds chats to the dictionary.
        /// </summary>
        public Chat CreateChat(string id, bool isGroupChat)
        {
            return isGroupChat ? (Chat)new GroupChat(this, id) : new Chat(this, id);
        }

        /// <summary>
        /// With addIfNotExist false, an unknown id returns null and nothing is created. A new chat
        /// has Update applied once and raises ChatAdded instead of an update notification. An
        /// existing chat is updated under its SyncRoot, and RaiseUpdated receives the result.
        /// </summary>
        protected internal Chat UpdateChat(ChatInfo info,bool addIfNotExist=true)
        {
            Chat chat;
            var isNew = false;

            lock (_chats)
            {
                if (!_chats.TryGetValue(info.ChatId, out chat))
                {
                    if (!addIfNotExist)
                        return null;

                    // A GroupChatInfo yields a GroupChat; any other info yields a plain Chat.
                    chat = CreateChat(info.ChatId, info is GroupChatInfo);
                    chat.Update(info);
                    _chats.Add(chat.Id,chat);
                    isNew = true;
                }
            }

            // The added or updated notifications are raised after the registry lock is released,
            // so handlers do not hold up other threads using the registry.
            if (isNew)
            {
                OnChatAdded(chat);
                return chat;
            }

            UpdateResult ur;

            lock (chat.SyncRoot)
            {
                ur = chat.Update(info);
            }

            chat.RaiseUpdated(ur);

            return chat;
        }

        protected virtual void OnChatAdded(Chat chat)
        {
            ChatAdded?.Invoke(this,new ChatEventArgs(chat));
        }

        public abstract Task<GroupChat> CreateGroupChat();

        public abstract Task SendMessage(Chat chat, string message);

        public abstract Task InvitePeers(GroupChat chat, IEnumerable<string> peers);

        public abstract Task KickPeers(GroupChat groupChat, IEnumerable<string> peers);

        public abstract Task SendComposing(Chat chat, bool composing);

        public abstract Task<Chat> CreateUserChat(string id);
    }
}
