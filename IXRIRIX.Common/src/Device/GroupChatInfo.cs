/*
 * Carries one group chat update: an optional new subject and nickname, plus at most one
 * participant presence that GroupChat.Update turns into a roster add or remove. A null property
 * means no change for that field.
 */
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Device.Features;
using IXRIRIX.Common.Misc;

namespace IXRIRIX.Common.Device
{
    public class GroupChatInfo : ChatInfo
    {
        public GroupChatInfo(string id) : base(id)
        {
        }

        public PresenceInfo Presence { get; set; }

        public string Nickname { get; set; }

        public string Subject { get; set; }

        public class PresenceInfo
        {
            public PresenceInfo(string id, string nick, bool isAvailable)
            {
                this.Id = id;
                this.Nick = nick;
                this.IsAvailable = isAvailable;
            }
            public string Id { get; }
            public string Nick { get; }
            public bool IsAvailable { get; }
        }
    }
}
