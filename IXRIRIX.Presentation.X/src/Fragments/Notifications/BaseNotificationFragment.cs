/*
 * Links a notification view model to an INotificationHandler, keyed by the notification's QuickId.
 * On attach it builds the initial state and reports it with HandleAdded. It then forwards title
 * and icon changes through HandleUpdate, and reports HandleRemoved on detach. Subclasses add their
 * own state through GetInitialState and handle actions through HandleCallAction. The Visible flag
 * ties the PropertyChanged subscription to the added state, so each show or hide runs at most once
 * per cycle.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Graphics.Adapters;
using IXRIRIX.Common.Graphics.ImageProcessing.ImageProviders.UCresource;
using IXRIRIX.Common.Graphics.Primitives;
using IXRIRIX.Common.Graphics.UcBranding;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Common.X.Extensions;
using IXRIRIX.Presentation.ViewModels;
using IXRIRIX.Presentation.X.Extensions;
using IXRIRIX.Presentation.X.Views;

namespace IXRIRIX.Presentation.X.Fragments.Notifications
{
    public abstract class BaseNotificationFragment<T> : BaseNotificationFragment where T : NotificationViewModel
    {
        /// <summary>
        /// The cast cannot fail for instances built through this constructor, since it only accepts
        /// a T.
        /// </summary>
        public T Notification => (T) base.Notification;

        public BaseNotificationFragment(INotificationHandler handler, BaseView parent, T notification)
            : base (handler, parent, notification)
        {
        }
    }

    public abstract class BaseNotificationFragment : BaseNewFragment
    {
        protected abstract IDictionary<string, object> GetInitialState();

        public abstract bool HandleCallAction(string actionId, string value);

        public INotificationHandler Handler { get; }

        public NotificationViewModel Notification { get; }

        public BaseNotificationFragment(INotificationHandler handler, BaseView parent, NotificationViewModel notification) : base (parent)
        {
            this.Handler = handler;
            this.Notification = notification;
        }

        public bool Visible { get; private set; }

        public void ShowNotification()
        {
            // Repeated calls while visible do nothing. The add is sent before subscribing, so no
            // update for this notification reaches the handler ahead of its HandleAdded.
            if (this.Visible) return;

            this.OnAddNotification();
            
            this.Notification.PropertyChanged += this.OnNotificationPropertyChanged;
            
            this.Visible = true;
        }

        public void HideNotification()
        {
            if (!this.Visible) return;

            // Unsubscribing first means no update can be sent after HandleRemoved for this
            // QuickId.
            this.Notification.PropertyChanged -= this.OnNotificationPropertyChanged;

            this.OnRemoveNotification();

            this.Visible = false;
        }

        [Brandable("PreviewWindowNotesForeColor")]
        protected UcColor PreviewWindowNotesForeColor { get; set; }

        [Brandable("PreviewWindowNotesBackColor")]
        protected UcColor PreviewWindowNotesBackColor { get; set; }

        [Brandable("PreviewWindowNotesBackColor")]
        protected UcColor PreviewWindowContactBackColor { get; set; }

        [Brandable("PreviewMissedCallsNotesBackColor")]
        protected UcColor PreviewMissedCallsNotesBackColor { get; set; }

        [Brandable("PreviewMissedCallsNotesForeColor")]
        protected UcColor PreviewMissedCallsNotesForeColor { get; set; }

        [Brandable("PreviewMissedCallsBackColor")]
        protected UcColor PreviewMissedCallsBackColor { get; set; }

        protected virtual void OnAddNotification()
        {
            // Subclass state is the starting point, and the keys set below overwrite any id,
            // title, icon or colors entries it already holds.
            var data = this.GetInitialState();
            
            data["id"] = this.Notification.QuickId.ToString();
            data["title"] = this.Notification.TranslatedTitle;
            // A missing icon is stored as null rather than leaving the key out.
            data["icon"] = this.Notification.Icon?.ToDataUri();
            
            var foreColor = this.PreviewWindowNotesForeColor;
            var backColor = this.PreviewWindowContactBackColor;
            var contactBackColor = this.PreviewWindowContactBackColor;

            // Picks colors by notification type. Compose calls keep the fore and back colors above
            // but use a fixed contact color. Missed calls take all three from the missed-calls
            // brand values. Any other type keeps the values above.
            if (this.Notification is ComposeCallNotificationViewModel)
            {
                contactBackColor = UcColor.FromArgb(255, 255, 251, 247);
            }
            else if (this.Notification is MissedCallsNotificationViewModel)
            {
                contactBackColor = this.PreviewMissedCallsBackColor;
                foreColor = this.PreviewMissedCallsNotesForeColor;
                backColor = this.PreviewMissedCallsNotesBackColor;
            }

            // Sent as an object with short keys. For a missed-calls notification, c is the
            // PreviewMissedCallsBackColor hex, bc the PreviewMissedCallsNotesBackColor hex and fc
            // the PreviewMissedCallsNotesForeColor hex.
            data["colors"] = new
            {
                c = contactBackColor.ToHex(),
                bc = backColor.ToHex(),
                fc = foreColor.ToHex(),
            };

            this.Handler.HandleAdded(this.Notification.QuickId, data);
        }

        protected void UpdateNotification(string name, object value)
        {
            this.Handler.HandleUpdate(this.Notification.QuickId, name, value);
        }

        protected virtual void OnRemoveNotification()
        {
            this.Handler.HandleRemoved(this.Notification.QuickId);
        }

        public override void Attached()
        {
            // Base attach runs first, then the notification is shown; Detached mirrors this, with
            // base teardown before hiding.
            base.Attached();
            
            this.ShowNotification();
        }

        public override void Detached()
        {
            base.Detached();

            this.HideNotification();
        }
        
        protected virtual void OnNotificationPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only title and icon changes are forwarded, under the same keys used in the initial
            // state; other properties are ignored unless a subclass overrides this.
            if (e.PropertyName == nameof(NotificationViewModel.TranslatedTitle))
            {
                this.UpdateNotification("title", this.Notification.TranslatedTitle);
            }
            else if (e.PropertyName == nameof(NotificationViewModel.Icon))
            {
                this.UpdateNotification("icon", this.Notification.Icon?.ToDataUri());
            }
        }

        /// <summary>
        /// Does nothing by default; subclasses override it to react to an action QuickId.
        /// </summary>
        public virtual void HandleCrmAction(uint actionQuickId)
        {
        }
    }
}
