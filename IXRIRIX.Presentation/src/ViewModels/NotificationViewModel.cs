/*
 * Base view models for notifications. The non-generic class keeps the notification model, its Id,
 * an untyped payload and a dismissable flag, plus an icon and a title whose translation goes into
 * TranslatedTitle. The generic subclass types the payload as a view model and listens to the
 * payload's PropertyChanged only while activated, so subclasses can react through
 * OnPayloadOnPropertyChanged.
 */
using System;
using System.ComponentModel;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Domain.Models;

namespace IXRIRIX.Presentation.ViewModels
{
    public abstract class NotificationViewModel : TranslatableViewModel
    {
        private RawImage _icon;
        private string _title;
        private string _translatedTitle;

        protected NotificationViewModel(NotificationModel notification, object payload, bool dismissable = true)
        {
            Notification = notification;
            // The notification must be non-null here, and the view model takes the model's Id as
            // its own.
            Id = Notification.Id;
            Payload = payload;
            Dismissable = dismissable;
        }

        public NotificationModel Notification { get; }

        public object Payload { get; }

        public bool Dismissable { get; }

        public RawImage Icon
        {
            get => _icon;
            protected set => SetField(ref _icon, value, nameof(Icon));
        }

        public string TranslatedTitle
        {
            get => _translatedTitle;
            set => SetField(ref _translatedTitle, value, nameof(TranslatedTitle));
        }

        /// <summary>
        /// The translation mechanism writes the translated text of Title into TranslatedTitle.
        /// </summary>
        [Translatable("TranslatedTitle")]
        public string Title
        {
            get => _title;
            protected set => SetField(ref _title, value, nameof(Title));
        }

        protected override void OnLanguageChanged(object sender, System.EventArgs e)
        {
            base.OnLanguageChanged(sender, e);
        }
    }

    public abstract class NotificationViewModel<T> : NotificationViewModel where T : ViewModel
    {
        protected NotificationViewModel(NotificationModel notification, T payload, bool dismissable = true) : base(
            notification, payload, dismissable)
        {
        }

        /// <summary>
        /// Hides the base Payload with a cast, which cannot fail because the only constructor takes
        /// a T.
        /// </summary>
        public new T Payload => (T) base.Payload;

        protected override void InnerDeactivate()
        {
            base.InnerDeactivate();
            // Unsubscribes the handler attached in InnerActivate, so a deactivated notification no
            // longer reacts to payload changes.
            Payload.PropertyChanged -= OnPayloadOnPropertyChanged;
        }

        protected virtual void OnPayloadOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        protected override void InnerActivate()
        {
            base.InnerActivate();
            Payload.PropertyChanged += OnPayloadOnPropertyChanged;
        }
    }
}
