// What the user and the network do in the stand-in Lync client: sign the client in as a user, let a call come in, let
// the far end answer or hang up.
using Microsoft.Lync.Model.Conversation;

namespace Microsoft.Lync.Model
{
    public static class LyncStandIn
    {
        public static LyncClient SignIn(string uri, string name) => LyncClient.Current = new LyncClient(uri, name);

        public static void Quit() => LyncClient.Current = null;

        public static Conversation.Conversation IncomingCall(string fromUri, string name) =>
            LyncClient.Current.ConversationManager.Add(LyncClient.Current.Self, new Contact(fromUri, name), true);

        public static void Answer(Conversation.Conversation c) => c.Modalities[ModalityTypes.AudioVideo].SetState(ModalityState.Connected);

        public static void HangUp(Conversation.Conversation c) => c.End();
    }
}
