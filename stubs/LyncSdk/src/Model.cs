// Stand-in for the Lync client SDK's client, contacts and presence (Microsoft.Lync.Model): one signed-in client in
// memory. Its user and the contacts it knows are set by the code that stands for the desktop client (LyncStandIn).
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.Lync.Model.Conversation;
using Microsoft.Lync.Model.Extensibility;

namespace Microsoft.Lync.Model
{
    public enum ClientState { Invalid, SignedOut, SigningIn, SignedIn }
    public enum ContactInformationType { DisplayName, Activity, Availability }
    public enum PublishableContactInformationType { Availability, Activity }
    public enum ContactSetting { DefaultContactEndpoint }
    public enum UnifiedCommunicationType { Unknown, Enabled, Phone }
    public enum ContactAvailability { None = 0, Free = 3500, Busy = 6500, DoNotDisturb = 9500, Away = 15500, Offline = 18500 }

    public class ContactEndpoint
    {
        public string Uri { get; internal set; }
    }

    public class Contact
    {
        internal readonly Dictionary<ContactInformationType, object> Info = new Dictionary<ContactInformationType, object>();

        internal Contact(string uri, string name)
        {
            Uri = uri;
            Info[ContactInformationType.DisplayName] = name ?? uri;
            Settings = new Dictionary<ContactSetting, object> { { ContactSetting.DefaultContactEndpoint, new ContactEndpoint { Uri = uri } } };
            UnifiedCommunicationType = uri.StartsWith("tel:", StringComparison.OrdinalIgnoreCase) ? UnifiedCommunicationType.Phone : UnifiedCommunicationType.Enabled;
        }

        public string Uri { get; }
        public UnifiedCommunicationType UnifiedCommunicationType { get; }
        public IDictionary<ContactSetting, object> Settings { get; }

        public object GetContactInformation(ContactInformationType type) => Info.TryGetValue(type, out var v) ? v : null;
    }

    public class ContactManager
    {
        public Contact GetContactByUri(string uri) => new Contact(uri, null);
    }

    public class Self
    {
        internal Self(Contact contact)
        {
            Contact = contact;
        }

        public Contact Contact { get; }

        public IAsyncResult BeginPublishContactInformation(IDictionary<PublishableContactInformationType, object> values, AsyncCallback callback, object state)
        {
            foreach (var v in values)
                Contact.Info[v.Key == PublishableContactInformationType.Availability ? ContactInformationType.Availability : ContactInformationType.Activity] = v.Value;
            return Apm.Done(callback, state);
        }

        public void EndPublishContactInformation(IAsyncResult result)
        {
        }
    }

    public class LyncClient
    {
        internal static LyncClient Current;

        internal LyncClient(string uri, string name)
        {
            Self = new Self(new Contact(uri, name));
            Self.Contact.Info[ContactInformationType.Availability] = ContactAvailability.Free;
            Self.Contact.Info[ContactInformationType.Activity] = "Available";
        }

        public ClientState State { get; internal set; } = ClientState.SignedIn;
        public Self Self { get; }
        public ConversationManager ConversationManager { get; } = new ConversationManager();
        public ContactManager ContactManager { get; } = new ContactManager();

        // The running desktop client; without one the SDK throws.
        public static LyncClient GetClient(bool sideBySide) => Current ?? throw new InvalidOperationException("The Lync client is not running");

        public static Automation GetAutomation() => new Automation(GetClient(false));

        public IAsyncResult BeginSignIn(string userUri, string domainUser, string password, AsyncCallback callback, object state) => Apm.Done(callback, state);

        public void EndSignIn(IAsyncResult result)
        {
        }
    }

    // A completed asynchronous operation, for the SDK's Begin/End pairs.
    internal static class Apm
    {
        public static IAsyncResult Done(AsyncCallback callback, object state, object result = null)
        {
            var tcs = new TaskCompletionSource<object>(state);
            tcs.SetResult(result);
            callback?.Invoke(tcs.Task);
            return tcs.Task;
        }
    }
}
