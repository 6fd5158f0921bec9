using System;
using System.Collections.Generic;
using IXRIRIX.Common.X.Utils;
using IXRIRIX.Presentation.EventArgs;
using IXRIRIX.Presentation.Fragments;
using IXRIRIX.Presentation.ViewModels;
using IXRIRIX.Presentation.X.Views;

namespace IXRIRIX.Presentation.X.Fragments.Notifications
{
    // The card of a number being composed; the user can dial it from the card.
    public class ComposeNotificationFragment : BaseNotificationFragment<ComposeCallNotificationViewModel>, ICommonActionsFragment
    {
        public ComposeNotificationFragment(BaseNotificationView view, ComposeCallNotificationViewModel notification)
            : base(view, view, notification)
        {
        }

        public event EventHandler<FragmentActionEventArgs> Action;

        protected override IDictionary<string, object> GetInitialState()
        {
            return new Dictionary<string, object>
            {
                ["text"] = Notification.ComposeText
            };
        }

        // Dialing ends the compose notification.
        public override bool HandleCallAction(string actionId, string value)
        {
            if (actionId != "MakeCall")
            {
                return false;
            }

            Action?.Invoke(this, FragmentActionEventArgs.MakeCall(string.IsNullOrEmpty(value) ? Notification.ComposeText : value, null, MessageBoxUtils.MakeCallExceptionHandler));
            return true;
        }
    }
}
