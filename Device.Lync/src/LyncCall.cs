/*
 * Represents a Lync conversation as a Call, taking the conversation from the update info's Data
 * when constructed.
 */
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Device.Features;
using Microsoft.Lync.Model;
using Microsoft.Lync.Model.Conversation;
using Microsoft.Lync.Model.Conversation.AudioVideo;
using Microsoft.Office.Uc;
using conv = Microsoft.Lync.Model.Conversation;

namespace Device.Lync
{
    class LyncCall : Call
    {
        internal LyncCall(ITelephonyFeature feature, CallUpdateInfo info) : base(feature, info)
        {
            // This is a direct cast, so a Data of another type throws InvalidCastException, and a
            // null Data leaves Conversation null.
            Conversation = (conv.Conversation)info.Data;
        }

        public conv.Conversation Conversation { get; }
    }
}
