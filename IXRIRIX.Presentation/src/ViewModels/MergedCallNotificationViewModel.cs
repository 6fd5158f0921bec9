/*
 * Notification whose title and icon follow a merged call view model. Activation activates the
 * payload with this notification as owner and refreshes both values. After that, each payload
 * property change refreshes only the parts that depend on that property.
 */
using System.ComponentModel;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Domain.Models;
using IXRIRIX.Presentation.Services;

namespace IXRIRIX.Presentation.ViewModels
{
    public class MergedCallNotificationViewModel : NotificationViewModel<MergedCallViewModel>, ViewModelWithLifecycle.IOwner
    {
        public MergedCallNotificationViewModel(NotificationModel notification, MergedCallViewModel payload) : base(notification, payload, false)
        {
        }

        protected override void InnerActivate()
        {
            base.InnerActivate();
            // The payload is activated after the base, and InnerDeactivate deactivates it after
            // the base, with this notification as owner both times.
            Payload.Activate(this);

            UpdateEverything();
        }

        protected override void InnerDeactivate()
        {
            base.InnerDeactivate();
            Payload.Deactivate(this);
        }

        protected override void OnPayloadOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdateEverything(e.PropertyName);
        }

        /// <summary>
        /// A null property name refreshes title and icon; a direction or state-text change
        /// refreshes the title; a CallState change refreshes the icon.
        /// </summary>
        private void UpdateEverything(string? propertyName = null)
        {
            // The branding flag is read on every refresh; when it is off the title is only the
            // direction, and when on it is the direction, ": " and the call state.
            var showCallState = Branding.PreviewWindow.ShowCallState.Value;
            // if title change, keep in sync with AlertRequest
            if (propertyName is null || propertyName is nameof(MergedCallViewModel.TranslatedDirection) or nameof(MergedCallViewModel.TranslatedCallState)) Title = Payload.TranslatedDirection + (showCallState ? ": " + Payload.TranslatedCallState : "");
            if (propertyName is null || propertyName is nameof(MergedCallViewModel.CallState)) Icon = ImageService.Default.GetImageForNotification(Payload.CallState);
        }
    }
}
