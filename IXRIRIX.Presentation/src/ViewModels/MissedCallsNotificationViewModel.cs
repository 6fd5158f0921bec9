/*
 * Shows a MissedCallsViewModel as a notification with a missed-call icon. The payload is activated
 * and deactivated together with the notification, using this instance as its owner. The title is
 * the payload's translated description when every missed call shares one number, and otherwise the
 * fixed "Missed calls" text.
 */
using System.ComponentModel;
using IXRIRIX.Common.Localization;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Domain.Models;
using IXRIRIX.Presentation.Services;

namespace IXRIRIX.Presentation.ViewModels
{
    public class MissedCallsNotificationViewModel : NotificationViewModel<MissedCallsViewModel>, ViewModelWithLifecycle.IOwner
    {
        public MissedCallsNotificationViewModel(NotificationModel notification, MissedCallsViewModel payload) : base(notification, payload, true)
        {
            Icon = ImageService.Default.GetExactImageFromBranding("PreviewCallStateMissedImage");
            UpdateTitle();
        }

        /// <summary>
        /// Title is raw text that the base class may translate, while TranslatedTitle is set
        /// directly from text that is already translated.
        /// </summary>
        private void UpdateTitle()
        {
            if (Payload.IsAllOfTheSameNumber)
            {
                TranslatedTitle = Payload.TranslatedDescription;
            }
            else
            {
                Title = "Missed calls";
            }
        }

        protected override void InnerActivate()
        {
            base.InnerActivate();
            // The same owner is released in InnerDeactivate, which keeps the payload active
            // exactly while this notification is.
            Payload.Activate(this);
        }

        protected override void OnPayloadOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnPayloadOnPropertyChanged(sender, e);
            // The title is refreshed when the description text or the same-number flag changes.
            if (e.PropertyName == nameof(Payload.TranslatedDescription) || e.PropertyName == nameof(Payload.IsAllOfTheSameNumber)) UpdateTitle();
        }

        protected override void InnerDeactivate()
        {
            base.InnerDeactivate();
            Payload.Deactivate(this);
        }
    }
}
