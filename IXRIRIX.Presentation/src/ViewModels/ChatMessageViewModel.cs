/*
 * Wraps one ChatMessageModel for display and copies its fields once, at construction. Only
 * LoadedAttachments changes later, and it reports that change through SetField.
 */
using IXRIRIX.Common.Presentation;
using IXRIRIX.Domain.Models;

namespace IXRIRIX.Presentation.ViewModels
{
    public class ChatMessageViewModel : ViewModel
    {
        private AttachmentViewModel[] _loadedAttachments;

        public ChatMessageViewModel(ChatMessageModel s)
        {
            ChatMessageModel = s;
            Id = s.Id;
            Sender = s.Sender;
            // ToLocalTime runs only once, here, so the shown time does not follow a later change
            // of the machine's time zone. A value whose Kind is Local stays as it is, and an
            // Unspecified one is treated as UTC.
            LocalTime = s.UtcTime.ToLocalTime();
            Attachments = s.Attachments;
            Body = s.Body;
        }

        public ChatMessageModel ChatMessageModel { get; }

        public string Id { get; }

        public System.DateTime LocalTime { get; }

        public string Body { get; }

        public string Sender { get; }

        public string[] Attachments { get; }

        public AttachmentViewModel[] LoadedAttachments
        {
            get { return _loadedAttachments; }
            set { SetField(ref _loadedAttachments, value, nameof(LoadedAttachments)); }
        }
    }
}
