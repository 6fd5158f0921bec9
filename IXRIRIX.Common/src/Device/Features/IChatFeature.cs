/*
 * Declares a device's chat feature. It creates, finds, lists and removes chats, sends messages and
 * composing state, and manages a group chat's subject and peers. Additions and removals of chats
 * are reported through events.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.EventArgs;

namespace IXRIRIX.Common.Device.Features {
    public interface IChatFeature : IFeature {
        event EventHandler<ChatEventArgs> ChatAdded;
        event EventHandler<ChatEventArgs> ChatRemoved;
        /// <summary>
        /// Only CreateChat is synchronous and takes an isGroupChat flag; CreateUserChat and
        /// CreateGroupChat are awaited.
        /// </summary>
        Chat CreateChat(string id, bool isGroupChat);
        Task<Chat> CreateUserChat(string id);
        Task RemoveChat(Chat chat);
        Chat FindChat(string id);
        Chat[] Chats { get; }
        Task<GroupChat> CreateGroupChat();
        Task ChangeSubject(GroupChat chat, string subject);
        Task SendMessage(Chat chat, string message);
        Task InvitePeers(GroupChat chat, IEnumerable<string> peers);
        Task KickPeers(GroupChat groupChat, IEnumerable<string> peers);
        Task SendComposing(Chat chat, bool composing);
    }
}
