/*
 * Describes actions that a fragment asks its host to carry out, such as calls, navigation, email,
 * licensing and session commands. FragmentActionEventArgs holds the CommonAction and offers static
 * factory methods. Each factory either picks a subclass that adds the action's data, or creates a
 * bare instance for actions with no data, such as Logout or Quit. Handlers switch on Action and
 * cast to the matching subclass to read its fields. The call, email and website factories also set
 * the Starting and Completed callbacks, which are declared on the base chain, not here.
 */
namespace IXRIRIX.Presentation.EventArgs
{
    using System;
    using System.Threading.Tasks;
    using IXRIRIX.Common;
    using IXRIRIX.Common.Presentation;
    using IXRIRIX.Presentation.ViewModels;

    /// <summary>
    /// Uses the Browser action to open a url. It is built through the Website factory, which also
    /// sets the callbacks.
    /// </summary>
    public class WebsiteFragmentActionEventArgs : FragmentActionEventArgs
    {
        public WebsiteFragmentActionEventArgs(string url)
            : base(CommonAction.Browser)
        {
            Url = url;
        }

        public string Url { get; }
    }

    /// <summary>
    /// Carries the product code to reset under the ResetProductCode action.
    /// </summary>
    public sealed class ResetProductCodeFragmentActionEventArgs : FragmentActionEventArgs
    {
        public string ProductCode { get; }

        public ResetProductCodeFragmentActionEventArgs(string pc)
            : base(CommonAction.ResetProductCode)
        {
            ProductCode = pc;
        }
    }

    /// <summary>
    /// Holds no data; the subclass only fixes the ReleaseLicense action. The ReleaseLicense factory
    /// returns it typed as the base.
    /// </summary>
    public sealed class ReleaseLicenseFragmentActionEventArgs : FragmentActionEventArgs
    {
        public ReleaseLicenseFragmentActionEventArgs()
            : base(CommonAction.ReleaseLicense)
        {
        }
    }

    /// <summary>
    /// Holds the old and new passwords for ChangePassword. Both are stored exactly as given, with
    /// no checks.
    /// </summary>
    public sealed class ChangePasswordFragmentActionEventArgs : FragmentActionEventArgs
    {
        public string OldPassword { get; }

        public string NewPassword { get; }

        public ChangePasswordFragmentActionEventArgs(string oldPassword, string newPassword)
            : base(CommonAction.ChangePassword)
        {
            OldPassword = oldPassword;

            NewPassword = newPassword;
        }
    }

    /// <summary>
    /// Holds the mail fields for SendMail, stored unvalidated. The Email factory is the usual way
    /// to build it and also attaches the callbacks.
    /// </summary>
    public sealed class EmailFragmentActionEventArgs : FragmentActionEventArgs
    {
        public string To { get; }

        public string Subject { get; }

        public string Body { get; }

        public EmailFragmentActionEventArgs(string to, string subject, string body)
            : base(CommonAction.SendMail)
        {
            To = to;
            Subject = subject;
            Body = body;
        }
    }

    /// <summary>
    /// Target number for TransferCall. IsConsult stays false unless it is set, which the Transfer
    /// factory does from its isConsult argument.
    /// </summary>
    public sealed class TransferCallFragmentActionEventArgs : FragmentActionEventArgs
    {
        public string Tel { get; }

        public bool IsConsult { get; set; }

        public TransferCallFragmentActionEventArgs(string tel)
            : base(CommonAction.TransferCall)
        {
            Tel = tel;
        }
    }

    /// <summary>
    /// Number to bring into a conference for ConferenceStart.
    /// </summary>
    public sealed class ConferenceStartFragmentActionEventArgs : FragmentActionEventArgs
    {
        public string Tel { get; }

        public ConferenceStartFragmentActionEventArgs(string tel)
            : base(CommonAction.ConferenceStart)
        {
            Tel = tel;
        }
    }

    /// <summary>
    /// Number to dial for MakeCall. NoPrefix stays false unless the caller sets it after
    /// construction, because the MakeCall factory does not expose it.
    /// </summary>
    public sealed class MakeCallFragmentActionEventArgs : FragmentActionEventArgs
    {
        public string Tel { get; }

        public bool NoPrefix { get; set; } = false;

        public MakeCallFragmentActionEventArgs(string tel)
            : base(CommonAction.MakeCall)
        {
            Tel = tel;
        }
    }

    /// <summary>
    /// Number of the call to pick up for PickupCall.
    /// </summary>
    public sealed class PickupCallFragmentActionEventArgs : FragmentActionEventArgs
    {
        public string Tel { get; }

        public PickupCallFragmentActionEventArgs(string tel)
            : base(CommonAction.PickupCall)
        {
            Tel = tel;
        }
    }

    /// <summary>
    /// Navigation target, given either as a view type or as a view role string. Each constructor
    /// fills exactly one of them and leaves the other null, so handlers must check which one is
    /// set. State is optional and may be null.
    /// </summary>
    public sealed class NavigateFragmentActionEventArgs : FragmentActionEventArgs
    {
        public Type ViewType { get; }

        public StateObject State { get; }

        public string ViewRole { get; }

        /// <summary>
        /// Neither a constructor nor a factory sets this. Callers assign it after construction, and
        /// it stays null otherwise.
        /// </summary>
        public string CustomTitle { get; set; }

        public NavigateFragmentActionEventArgs(Type viewType, StateObject state = null)
            : base(CommonAction.Navigate)
        {
            ViewType = viewType;
            State = state;
        }

        public NavigateFragmentActionEventArgs(string viewRole, StateObject state = null)
            : base(CommonAction.Navigate)
        {
            ViewRole = viewRole;
            State = state;
        }
    }

    /// <summary>
    /// The protected constructor means only subclasses and the static factories below can create
    /// instances.
    /// </summary>
    public class FragmentActionEventArgs : AsyncEventArgs
    {
        public CommonAction Action { get; }

        protected FragmentActionEventArgs(CommonAction action)
        {
            Action = action;
        }

        public static ChangePasswordFragmentActionEventArgs ChangePassword(string oldPassword, string newPassword)
        {
            return new ChangePasswordFragmentActionEventArgs(oldPassword, newPassword);
        }

        public static FragmentActionEventArgs ResetProductCode(string productCode)
        {
            return new ResetProductCodeFragmentActionEventArgs(productCode);
        }

        /// <summary>
        /// Restore, Logout, Quit, Relogin and Help each return a plain base instance, since those
        /// actions need no extra data.
        /// </summary>
        public static FragmentActionEventArgs Restore()
        {
            return new FragmentActionEventArgs(CommonAction.Restore);
        }

        public static FragmentActionEventArgs ReleaseLicense()
        {
            return new ReleaseLicenseFragmentActionEventArgs();
        }

        /// <summary>
        /// isConsult defaults to false, which gives a plain transfer unless the caller asks for a
        /// consult.
        /// </summary>
        public static TransferCallFragmentActionEventArgs Transfer(string tel, bool isConsult = false)
        {
            return new TransferCallFragmentActionEventArgs(tel) { IsConsult = isConsult };
        }

        public static ConferenceStartFragmentActionEventArgs ConferenceStart(string tel)
        {
            return new ConferenceStartFragmentActionEventArgs(tel);
        }

        /// <summary>
        /// starting and completed are optional and stay null when omitted. The return type is the
        /// concrete subclass, so the caller can still set NoPrefix.
        /// </summary>
        public static MakeCallFragmentActionEventArgs MakeCall(string tel, Func<Task<bool>> starting = null, Action<Exception> completed = null)
        {
            return new MakeCallFragmentActionEventArgs(tel) { Starting = starting, Completed = completed };
        }

        public static PickupCallFragmentActionEventArgs PickupCall(string tel, Func<Task<bool>> starting = null, Action<Exception> completed = null)
        {
            return new PickupCallFragmentActionEventArgs(tel) { Starting = starting, Completed = completed };
        }

        /// <summary>
        /// Role-based navigation; the view type stays null.
        /// </summary>
        public static NavigateFragmentActionEventArgs Navigate(string role, StateObject state = null)
        {
            return new NavigateFragmentActionEventArgs(role, state);
        }

        public static NavigateFragmentActionEventArgs Navigate(Type viewType, StateObject state = null)
        {
            return new NavigateFragmentActionEventArgs(viewType, state);
        }

        /// <summary>
        /// Generic form constrained to IView. Navigate&lt;T&gt;(state) is the same call as
        /// Navigate(typeof(T), state).
        /// </summary>
        public static NavigateFragmentActionEventArgs Navigate<T>(StateObject state = null)
            where T : IView
        {
            return Navigate(typeof(T), state);
        }

        public static FragmentActionEventArgs Logout()
        {
            return new FragmentActionEventArgs(CommonAction.Logout);
        }

        public static FragmentActionEventArgs Quit()
        {
            return new FragmentActionEventArgs(CommonAction.Quit);
        }

        public static FragmentActionEventArgs Relogin()
        {
            return new FragmentActionEventArgs(CommonAction.Relogin);
        }

        public static FragmentActionEventArgs Help()
        {
            return new FragmentActionEventArgs(CommonAction.Help);
        }

        /// <summary>
        /// Returns the base type, so a handler that needs To, Subject or Body must cast back to
        /// EmailFragmentActionEventArgs.
        /// </summary>
        public static FragmentActionEventArgs Email(string to, string subject, string body, Func<Task<bool>> starting = null, Action<Exception> completed = null)
        {
            return new EmailFragmentActionEventArgs(to, subject, body) { Starting = starting, Completed = completed };
        }

        /// <summary>
        /// Returns the base type, so a handler reads Url by casting to
        /// WebsiteFragmentActionEventArgs.
        /// </summary>
        public static FragmentActionEventArgs Website(string url, Func<Task<bool>> starting = null, Action<Exception> completed = null)
        {
            return new WebsiteFragmentActionEventArgs(url) { Starting = starting, Completed = completed };
        }
    }
}
