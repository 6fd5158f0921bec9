using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using CrmAddin.Mock;
using CrmAddins.Telleren;
using Domain.Tests;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Platform;
using Xunit;
using Button = System.Windows.Forms.Button;
using TextBox = System.Windows.Forms.TextBox;

namespace SidePrograms.Tests
{
    // CrmAddins.Telleren's bench form on the Mock CRM add-in (CrmAddin.Mock): its own handlers list the add-in classes of an assembly, create and
    // configure an instance, load it, search, run an action and read its cursor; results are read from its log tree.
    [Collection("App")]
    public class TellerenTests : IDisposable
    {
        private const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;
        private readonly string _settingsFile = Path.Combine(Path.GetTempPath(), "telleren-tests-" + Guid.NewGuid().ToString("N") + ".json");
        private MainForm _form;

        public TellerenTests(App app)
        {
            UiContext.Execute(() =>
            {
                _form = new MainForm();
                // The form's start (area database, branding) is the test program's already; the rest of it runs below.
                _form.Shown -= (EventHandler)Delegate.CreateDelegate(typeof(EventHandler), _form, "MainForm_Shown");
                _form.Show();
                var input = typeof(MainForm).GetProperty("AddinSettingsInput", Private).GetValue(_form);
                var settings = Result(Invoke(input, "GetOrCreateCrmAddinSettingsAsync", _settingsFile));
                Invoke(input, "LoadSettingsAsync", settings);
                Call("UploadSolutionPaths");
            });
        }

        private static object Invoke(object target, string method, params object[] args) => target.GetType().GetMethod(method).Invoke(target, args);

        private static object Result(object task) => task.GetType().GetProperty("Result").GetValue(task);

        private T Field<T>(string name) => (T)typeof(MainForm).GetField(name, Private).GetValue(_form);

        private void Call(string method, params object[] args) => typeof(MainForm).GetMethod(method, Private).Invoke(_form, args);

        private void Click(string handler) => UiContext.Execute(() => Call(handler, null, EventArgs.Empty));

        private void Ui(Action action) => UiContext.Execute(action);

        private string[] Log()
        {
            string[] lines = null;
            Ui(() => lines = Field<TreeView>("LogTreeView").Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray());
            return lines;
        }

        private void UntilLogged(string start)
        {
            try
            {
                App.Until(() => Log().Any(l => l.StartsWith(start, StringComparison.Ordinal)));
            }
            catch (Exception ex)
            {
                throw new Exception($"'{start}' not logged: {string.Join(" | ", Log())}", ex);
            }
        }

        private object[] AddinClasses()
        {
            object[] items = null;
            Ui(() => items = Field<ComboBox>("SelectedAddinClassComboBox").Items.Cast<object>().ToArray());
            return items;
        }

        // Picks the assembly and class, creates a new instance and loads it, as the numbered steps of the form do.
        private ICrmAddin CreateAndLoad(Type addinType)
        {
            Ui(() =>
            {
                Field<TextBox>("textBoxAssembly").Text = addinType.Assembly.Location;
                var classes = Field<ComboBox>("SelectedAddinClassComboBox");
                classes.SelectedIndex = classes.FindStringExact(addinType.FullName);
            });
            Click("CreateAddinButton_Click");
            App.Until(() => Field<ICrmAddin>("_addin") != null);
            Click("ButtonLoad_Click");
            UntilLogged("Loaded in ");
            return Field<ICrmAddin>("_addin");
        }

        [Fact]
        public void ListsTheAddinClassesOfAnAssembly()
        {
            Ui(() => Field<TextBox>("textBoxAssembly").Text = typeof(MockCrmAddin1).Assembly.Location);
            Assert.Contains(typeof(MockCrmAddin1).FullName, AddinClasses());
            Assert.Contains(typeof(MockCrmAddin2).FullName, AddinClasses());
            Assert.DoesNotContain(typeof(MockConfig).FullName, AddinClasses());
        }

        // Harmless mistake: a path to no file leaves the class list as it was.
        [Fact]
        public void APathToNoFileListsNothingNew()
        {
            Ui(() => Field<TextBox>("textBoxAssembly").Text = typeof(MockCrmAddin1).Assembly.Location);
            var before = AddinClasses();
            Ui(() => Field<TextBox>("textBoxAssembly").Text = "/no/such/folder/CrmAddin.Missing.dll");
            Assert.Equal(before, AddinClasses());
        }

        // The add-in's own settings page, filled and saved with OK, lands in its instance's storage; the new instance is remembered.
        [Fact]
        public void ConfiguresAnInstance()
        {
            var addin = CreateAndLoad(typeof(MockCrmAddin1));
            var before = new Form[0];
            Ui(() => before = System.Windows.Forms.Application.OpenForms.Cast<Form>().ToArray());
            Task.Run(() =>
            {
                AddinConfig config = null;
                App.Until(() => (config = OpenForm<AddinConfig>()) != null);
                Ui(() => config.DialogResult = DialogResult.OK);
                // "Reload addin?": no.
                Form question = null;
                App.Until(() => (question = OpenForm<Form>(f => !before.Contains(f) && !(f is AddinConfig))) != null);
                Ui(() => question.DialogResult = DialogResult.No);
            });
            Click("ButtonConfigNew_Click");

            var stored = UntilStored(addin.Id);
            Assert.Contains("LastUpdate", stored);
            var saved = File.ReadAllText(_settingsFile);
            Assert.Contains(addin.Id, saved);
            Assert.Contains(typeof(MockCrmAddin1).FullName, saved);
        }

        private static T OpenForm<T>(Func<T, bool> match = null) where T : Form
        {
            T form = null;
            UiContext.Execute(() => form = System.Windows.Forms.Application.OpenForms.OfType<T>().FirstOrDefault(f => match == null || match(f)));
            return form;
        }

        private static string UntilStored(string id)
        {
            var storage = new IXRIRIX.Common.Storage.FileKeyValueStorageFactory(Path.Combine(Path.GetTempPath(), "Integrator")).GetCrmAddinStorage(id);
            App.Until(() => storage.GetAllKeys().Result.Length > 0);
            return string.Join("\n", storage.GetAllKeys().Result.Select(k => storage.GetString(k).Result));
        }

        // A search by name finds the Mock's matching records and logs them.
        [Fact]
        public void SearchesTheAddin()
        {
            CreateAndLoad(typeof(MockCrmAddin1));
            Ui(() => Field<TextBox>("textBoxFindWho").Text = "Peter");
            Click("ButtonSearch_Click");
            UntilLogged("Search found ");
            var found = Log().Single(l => l.StartsWith("Search found ", StringComparison.Ordinal));
            Assert.DoesNotContain("found 0 records", found);
        }

        // Harmless mistake: a limit that is no number is reported as an error and the search button is free again.
        [Fact]
        public void ASearchLimitThatIsNoNumberIsReported()
        {
            CreateAndLoad(typeof(MockCrmAddin1));
            Ui(() => Field<TextBox>("textBoxFindLimit").Text = "ten");
            Click("ButtonSearch_Click");
            UntilLogged("ERROR: ");
            Ui(() => Assert.Equal("search", Field<Button>("buttonSearch").Text));
        }

        // An add-in wide action of the Mock is fetched and run.
        [Fact]
        public void RunsAnAction()
        {
            var addin = (IActionFeature)CreateAndLoad(typeof(MockCrmAddin1));
            Ui(() => Field<TreeView>("LogTreeView").SelectedNode = Field<TreeView>("LogTreeView").Nodes.Add("action"));
            Click("ButtonGetActions_Click");
            UntilLogged("Got 1 addin actions");
            Ui(() =>
            {
                var tree = Field<TreeView>("LogTreeView");
                var got = tree.Nodes.Cast<TreeNode>().Last(n => n.Text.StartsWith("Got 1 addin actions", StringComparison.Ordinal));
                tree.SelectedNode = got.Nodes[0];
                Assert.IsType<AddinAction>(tree.SelectedNode.Tag);
            });
            Click("button_AddinAction_ClickAsync");
            UntilLogged("Did action in ");
        }

        // Harmless mistake: a call-activity action on an add-in that can't log activities is refused, not run.
        [Fact]
        public void ACallActivityActionOnAnAddinWithoutActivitiesIsRefused()
        {
            CreateAndLoad(typeof(MockCrmAddin2));
            Ui(() =>
            {
                var node = new TreeNode("action") { Tag = new AddinAction(null, AddinAction.CommonActions.CreatePhoneActivity, AddinActionKind.CallAction) };
                Field<TreeView>("LogTreeView").Nodes.Add(node);
                Field<TreeView>("LogTreeView").SelectedNode = node;
            });
            Click("button_AddinAction_ClickAsync");
            UntilLogged("ACTION FAILED");
            Assert.DoesNotContain(Log(), l => l.StartsWith("Did activity action", StringComparison.Ordinal));
        }

        // The cursor is read page by page until a page is not full; the form counts what it got and remembers the cache.
        [Fact]
        public void ReadsTheCursor()
        {
            CreateAndLoad(typeof(MockCrmAddin1));
            Ui(() => Field<NumericUpDown>("numericUpDownCursorMaxPageSize").Value = 10);
            Click("ButtonCache_Click");
            UntilLogged("Reached end of cursor");
            Ui(() => Assert.StartsWith("progress: 1 added, 0 changed, 0 deleted (in 1 iterations)", Field<Label>("labelCursorProgress").Text));
            Assert.Contains("\"HasCached\": true", File.ReadAllText(_settingsFile));
        }

        // Harmless mistake: a cursor read with no page size (-1) never ends by itself; cancel stops it and frees the button.
        [Fact]
        public void AnEndlessCursorReadIsCancelled()
        {
            CreateAndLoad(typeof(MockCrmAddin1));
            Click("ButtonCache_Click");
            App.Until(() => Log().Count(l => l.StartsWith("Got 1 operations", StringComparison.Ordinal)) >= 2);
            Click("ButtonCacheCancel_Click");
            // Stopped in a page ("Cache cancelled") or between pages (the loop ends).
            App.Until(() => Log().Any(l => l.StartsWith("Cache cancelled", StringComparison.Ordinal) || l.StartsWith("Reached end of cursor", StringComparison.Ordinal)));
            Ui(() => Assert.True(Field<Button>("buttonCache").Enabled));
        }

        public void Dispose()
        {
            var addin = Field<ICrmAddin>("_addin");
            Ui(() => _form.Dispose());
            File.Delete(_settingsFile);
            if (addin != null)
            {
                new IXRIRIX.Common.Storage.FileKeyValueStorageFactory(Path.Combine(Path.GetTempPath(), "Integrator")).DeleteCrmAddinStorage(addin.Id).Wait();
            }
        }
    }
}
