using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.X.Extensions;
using IXRIRIX.Presentation.EventArgs;
using IXRIRIX.Presentation.Fragments;
using IXRIRIX.Presentation.ViewModels;
using IXRIRIX.Presentation.X.Views;

namespace IXRIRIX.Presentation.X.Fragments.Notifications
{
    // The card of one call in the preview window: contact, endpoint, duration and call actions.
    public class CallPreviewNotificationFragment : BaseNotificationFragment<MergedCallNotificationViewModel>, ICallActionsFragment, ICrmAddinActionFragment
    {
        private ContactViewModel _contact;

        public CallPreviewNotificationFragment(BaseNotificationView view, MergedCallNotificationViewModel notification)
            : base(view, view, notification)
        {
        }

        public bool ShowEndpoint { get; set; }

        public event EventHandler<CallActionEventArgs> CallAction;

        public event EventHandler<CrmAddinActionViewModelEventArgs> PerformCrmAction;

        private MergedCallViewModel Call => Notification.Payload;

        // The other party, whose CRM data the call's view model fills in: the caller of an incoming call, else the called.
        private ContactViewModel Contact => Call.Direction == CallDirection.Incoming ? Call.Caller : Call.Called;

        internal static object CreateContact(ContactViewModel contact)
        {
            if (contact == null)
            {
                return null;
            }

            return new
            {
                name = contact.TranslatedName,
                number = contact.Number,
                initials = contact.Initials,
                avatar = contact.Photo?.ToDataUri(),
                department = contact.Department,
                location = contact.TranslatedLocation,
                notes = contact.AllNotes,
                actions = contact.VisibleOrderedActions.Select(a => new
                {
                    id = a.QuickId,
                    icon = a.Icon?.ToDataUri(),
                    iconHover = a.HoverIcon?.ToDataUri(),
                    text = a.TranslatedDisplayText
                }).ToArray()
            };
        }

        private object CreateActions()
        {
            return new
            {
                answer = Call.CanAnswer,
                hangup = Call.CanHangup,
                hold = Call.CanHold,
                unhold = Call.CanUnhold,
                mute = Call.CanMute,
                unmute = Call.CanUnmute,
                deflect = Call.CanDeflect,
                sendDigits = Call.CanSendDigits,
                transferBlind = Call.CanTransferBlind,
                transferConsult = Call.CanTransferConsult,
                transferCancel = Call.CanTransferCancel,
                transferComplete = Call.CanTransferComplete,
                conference = Call.CanConference,
                conferenceStart = Call.CanConferenceStart
            };
        }

        protected override IDictionary<string, object> GetInitialState()
        {
            return new Dictionary<string, object>
            {
                ["contact"] = CreateContact(Contact),
                ["endpoint"] = ShowEndpoint ? Call.EndpointName : null,
                ["duration"] = Call.TranslatedDuration,
                ["callState"] = Call.CallState.ToString(),
                ["actions"] = CreateActions()
            };
        }

        protected override void OnAddNotification()
        {
            base.OnAddNotification();
            Call.PropertyChanged += CallOnPropertyChanged;
            SetContact(Contact);
        }

        protected override void OnRemoveNotification()
        {
            Call.PropertyChanged -= CallOnPropertyChanged;
            SetContact(null);
            base.OnRemoveNotification();
        }

        private void SetContact(ContactViewModel contact)
        {
            // The CRM actions arrive in the contact's Actions list after its name, so their changes redraw the card too.
            if (_contact != null)
            {
                _contact.PropertyChanged -= ContactOnPropertyChanged;
                _contact.Actions.CollectionChanged -= ContactOnPropertyChanged;
                _contact.Actions.ItemPropertyChanged -= ContactOnPropertyChanged;
            }

            _contact = contact;

            if (_contact != null)
            {
                _contact.PropertyChanged += ContactOnPropertyChanged;
                _contact.Actions.CollectionChanged += ContactOnPropertyChanged;
                _contact.Actions.ItemPropertyChanged += ContactOnPropertyChanged;
            }
        }

        private void ContactOnPropertyChanged(object sender, System.EventArgs e)
        {
            UpdateNotification("contact", CreateContact(_contact));
        }

        private void CallOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(MergedCallViewModel.Caller):
                case nameof(MergedCallViewModel.Called):
                case nameof(MergedCallViewModel.Direction):
                    SetContact(Contact);
                    UpdateNotification("contact", CreateContact(Contact));
                    break;
                case nameof(MergedCallViewModel.EndpointName):
                    UpdateNotification("endpoint", ShowEndpoint ? Call.EndpointName : null);
                    break;
                case nameof(MergedCallViewModel.TranslatedDuration):
                    UpdateNotification("duration", Call.TranslatedDuration);
                    break;
                case nameof(MergedCallViewModel.CallState):
                    UpdateNotification("callState", Call.CallState.ToString());
                    break;
                default:
                    if (e.PropertyName?.StartsWith("Can") == true)
                    {
                        UpdateNotification("actions", CreateActions());
                    }

                    break;
            }
        }

        // actionId names a CallAction (e.g. "Answer", "TransferBlind"); value carries a number where one is needed.
        public override bool HandleCallAction(string actionId, string value)
        {
            if (!Enum.TryParse(actionId, true, out CallAction action) || action == Common.CallAction.None)
            {
                return false;
            }

            CallAction?.Invoke(this, new CallActionEventArgs(action, Call) { Tel = value });
            return false;
        }

        public override void HandleCrmAction(uint actionQuickId)
        {
            var action = Contact?.VisibleOrderedActions.FirstOrDefault(f => f.QuickId == actionQuickId);
            if (action != null)
            {
                PerformCrmAction?.Invoke(this, new CrmAddinActionViewModelEventArgs(action));
            }
        }
    }
}
