/*
 * Adds shortcuts on a conversation: its id as text, whether it is incoming (judged by the
 * direction on the underlying Microsoft.Office.Uc conversation object), and its audio/video
 * modality.
 */
using Microsoft.Lync.Model.Conversation;
using Microsoft.Lync.Model.Conversation.AudioVideo;

namespace Device.Lync.Extensions
{
    public static class ConversationExtensions
    {
        public static string Id(this Conversation c)
        {
            return c.Properties[ConversationProperty.Id].ToString();
        }

        public static bool IsIncoming(this Conversation c)
        {
            return ((Microsoft.Office.Uc.ConversationClass)c.InnerObject).Direction == Microsoft.Office.Uc.ConversationDirection.Incoming;
        }

        public static AVModality AVModality(this Conversation c)
        {
            Modality m;
            if (c.Modalities.TryGetValue(ModalityTypes.AudioVideo, out m))
            {
                return (AVModality)m;
            }

            // Callers get null rather than an exception when the conversation has no audio/video
            // modality.
            return null;
        }
    }
}
