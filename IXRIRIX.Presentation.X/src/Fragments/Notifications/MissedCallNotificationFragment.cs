using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using IXRIRIX.Common.X.Utils;
using IXRIRIX.Presentation.EventArgs;
using IXRIRIX.Presentation.Fragments;
using IXRIRIX.Presentation.ViewModels;
using IXRIRIX.Presentation.X.Views;

namespace IXRIRIX.Presentation.X.Fragments.Notifications
{
    // The card of missed calls: the last caller, the count and a call-back action.
    public class MissedCallNotificationFragment : BaseNotificationFragment<MissedCallsNotificationViewModel>, ICommonActionsFragment, ICrmAddinActionFragment
    {
        public MissedCallNotificationFragment(BaseNotificationView view, MissedCallsNotificationViewModel notification)
            : base(view, view, notification)
        {
        }

        public event EventHandler<FragmentActionEventArgs> Action;

        public event EventHandler<CrmAddinActionViewModelEventArgs> PerformCrmAction;

        private MissedCallsViewModel MissedCalls => Notification.Payload;

        protected override IDictionary<string, object> GetInitialState()
        {
            return new Dictionary<string, object>
            {
                ["contact"] = CallPreviewNotificationFragment.CreateContact(MissedCalls.Contact),
                ["count"] = MissedCalls.MissedCallsCount,
                ["sameNumber"] = MissedCalls.IsAllOfTheSameNumber,
                ["description"] = MissedCalls.TranslatedDescription
            };
        }

        protected override void OnAddNotification()
        {
            base.OnAddNotification();
            MissedCalls.PropertyChanged += MissedCallsOnPropertyChanged;
        }

        protected override void OnRemoveNotification()
        {
            MissedCalls.PropertyChanged -= MissedCallsOnPropertyChanged;
            base.OnRemoveNotification();
        }

        private void MissedCallsOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(MissedCallsViewModel.Contact):
                    UpdateNotification("contact", CallPreviewNotificationFragment.CreateContact(MissedCalls.Contact));
                    break;
                case nameof(MissedCallsViewModel.MissedCallsCount):
                    UpdateNotification("count", MissedCalls.MissedCallsCount);
                    break;
                case nameof(MissedCallsViewModel.IsAllOfTheSameNumber):
                    UpdateNotification("sameNumber", MissedCalls.IsAllOfTheSameNumber);
                    break;
                case nameof(MissedCallsViewModel.TranslatedDescription):
                    UpdateNotification("description", MissedCalls.TranslatedDescription);
                    break;
            }
        }

        // Calling back ends the missed-call notification.
        public override bool HandleCallAction(string actionId, string value)
        {
            var number = string.IsNullOrEmpty(value) ? MissedCalls.Contact?.Number : value;
            if (actionId != "MakeCall" || string.IsNullOrEmpty(number))
            {
                return false;
            }

            Action?.Invoke(this, FragmentActionEventArgs.MakeCall(number, null, MessageBoxUtils.MakeCallExceptionHandler));
            return true;
        }

        public override void HandleCrmAction(uint actionQuickId)
        {
            var action = MissedCalls.Contact?.VisibleOrderedActions.FirstOrDefault(f => f.QuickId == actionQuickId);
            if (action != null)
            {
                PerformCrmAction?.Invoke(this, new CrmAddinActionViewModelEventArgs(action));
            }
        }
    }
}
