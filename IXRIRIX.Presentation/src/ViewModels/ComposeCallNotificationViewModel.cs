/*
 * Notification shown while a call is being composed. It is always dismissable and has a fixed
 * title and the branding image for the composing preview state. ComposeText copies the compose
 * model's text.
 */
using IXRIRIX.Domain.Models;
using IXRIRIX.Presentation.Services;

namespace IXRIRIX.Presentation.ViewModels
{
    public class ComposeCallNotificationViewModel : NotificationViewModel
    {
        public string ComposeText { get; }

        public ComposeCallNotificationViewModel(NotificationModel notification, ComposeCallModel composeCallModel)
            : base(notification, composeCallModel, dismissable: true)
        {
            ComposeText = composeCallModel.Text;

            Title = "Composing";
            Icon = ImageService.Default.GetExactImageFromBranding("PreviewCallStateComposingImage");
        }
    }
}
