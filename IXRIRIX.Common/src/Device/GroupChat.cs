/*
 * Extends a chat with group state: the subject, the own nickname and a roster of participants
 * keyed by id. Kick, invite and subject-change requests are passed to the owning chat feature.
 * State changes arrive through Update, which applies a GroupChatInfo and adds the names of the
 * changed properties to the returned UpdateResult.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IXRIRIX.Common.Contacts;
using IXRIRIX.Common.Device.Features;
using IXRIRIX.Common.Misc;

namespace IXRIRIX.Common.Device
{
    public class GroupChat : Chat
    {
        public string Subject { get; private set; }
        public string Nickname { get; private set; }
        /// <summary>
        /// Keyed by presence Id, so each Id appears at most once.
        /// </summary>
        private readonly Dictionary<string, Participant> _participants = new Dictionary<string, Participant>();
        public IEnumerable<Participant> Participants => _participants.Values;

        public GroupChat(IChatFeature parent, string id) : base(parent, id)
        {
        }

        public Task KickPeers(IEnumerable<string> peers)
        {
            return Parent.KickPeers(this, peers);
        }

        public Task InvitePeers(IEnumerable<string> peers)
        {
            return Parent.InvitePeers(this, peers);
        }

        /// <summary>
        /// Base fields are applied first. Group fields are read only when info really is a
        /// GroupChatInfo; otherwise the base result is returned as it is.
        /// </summary>
        public override UpdateResult Update(ChatInfo info)
        {
            var result = base.Update(info);
            var gi = info as GroupChatInfo;
            if (gi != null)
            {
                // Null means "not supplied", so Update cannot clear a subject; "Subject" is
                // reported only when the value actually changes.
                if (gi.Subject != null && !string.Equals(Subject, gi.Subject))
                {
                    this.Subject = gi.Subject;
                    result.Add("Subject");
                }
                if (gi.Nickname != null && !string.Equals(Nickname, gi.Nickname))
                {
                    Nickname = gi.Nickname;
                    result.Add("Nickname");
                }
                if (gi.Presence != null)
                {
                    // An available presence adds a participant unless its Id is empty or already
                    // known, so repeated presences for the same Id do not report "Participants"
                    // again.
                    if (gi.Presence.IsAvailable)
                    {
                        if (!string.IsNullOrEmpty(gi.Presence.Id) && !_participants.ContainsKey(gi.Presence.Id))
                        {
                            _participants.Add(gi.Presence.Id, new Participant(this, gi.Presence));
                            result.Add("Participants");
                        }
                    }
                    else
                    {
                        var id = gi.Presence.Id;

                        // An unavailable presence may come without an Id; then the first
                        // participant with the same Nick is chosen. Example: for roster {a: nick
                        // "Ann"}, presence (Id null, Nick "Ann", unavailable) removes "a".
                        if (string.IsNullOrEmpty(id))
                        {
                            id = _participants.Values.FirstOrDefault(f => f.Nick == gi.Presence.Nick)?.Id;
                        }

                        // "Participants" is reported only when an entry was actually removed; an
                        // unknown id changes nothing.
                        if (id != null && _participants.Remove(id))
                        {
                            result.Add("Participants");
                        }
                    }
                }
            }


            return result;
        }

        public Task ChangeSubject(string subject)
        {
            return Parent.ChangeSubject(this, subject);
        }

        public class Participant
        {
            public GroupChat Chat { get; }
            public Participant(GroupChat chat, GroupChatInfo.PresenceInfo msg)
            {
                Id = msg.Id;
                Nick = msg.Nick;
                Chat = chat;
            }
            public string Nick { get; }
            public string Id { get; }

        }
    }    
}
