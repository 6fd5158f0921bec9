// Stand-in for the Act! program's plug-in host (Act.UI): the application object a plug-in is given, whose UI managers
// keep what they were asked to show or start (Shown), e.g. "Contact {guid}", "Tab Notes", "History {guid}".
using System;
using System.Collections.Concurrent;
using Act.Framework;
using Act.Framework.Activities;
using Act.Framework.Companies;
using Act.Framework.Contacts;
using Act.Framework.MutableEntities;
using Act.Framework.Opportunities;

namespace Act.UI
{
    public interface IPlugin
    {
        void OnLoad(ActApplication actApp);
        void OnUnLoad();
    }

    public class ActApplication
    {
        public static readonly ConcurrentQueue<string> Shown = new ConcurrentQueue<string>();

        public ActApplication(ActFramework framework, string productVersion = "24.0")
        {
            ActFramework = framework;
            ProductVersion = productVersion;
        }

        public ActFramework ActFramework { get; }
        public string ProductVersion { get; }
        public IntPtr Handle => IntPtr.Zero;
        public UIManager UIContactManager { get; } = new UIManager();
        public UIManager UICompanyManager { get; } = new UIManager();
        public UIManager UIOpportunityManager { get; } = new UIManager();
        public UIManager UINoteManager { get; } = new UIManager();
        public UIManager UIHistoryManager { get; } = new UIManager();
        public UIManager UIActivityManager { get; } = new UIManager();

        // The Act! window runs the call on its UI thread; here it runs now.
        public IAsyncResult BeginInvoke(Delegate method, params object[] args)
        {
            method.DynamicInvoke(args);
            return null;
        }
    }

    public class UIManager
    {
        public void ShowDetailView() { }
        public void ShowContact(Contact contact) => ActApplication.Shown.Enqueue("Contact " + contact?.ID);
        public void ShowCompany(Company company) => ActApplication.Shown.Enqueue("Company " + company?.ID);
        public void ShowOpportunity(Opportunity opportunity) => ActApplication.Shown.Enqueue("Opportunity " + opportunity?.ID);
        public void SetTabPageActive(string tab) => ActApplication.Shown.Enqueue("Tab " + tab);
        public void InsertNote(Company company = null) => ActApplication.Shown.Enqueue("Note");
        public void RecordHistory(MutableEntity entity) => ActApplication.Shown.Enqueue("History " + entity?.ID);
        public void RecordCompanyHistory(Company company) => ActApplication.Shown.Enqueue("History " + company?.ID);
        public void EditActivity(Activity activity, bool isNew) => ActApplication.Shown.Enqueue("Activity " + activity?.ActivityId);
    }
}
