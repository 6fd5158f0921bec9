using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Autofac;
using Domain.Tests;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Localization;
using IXRIRIX.Common.Storage;
using Xunit;

namespace CrmBatch05.Tests
{
    // The program's own joining of a CRM add-in: found by TypeEnumerator2, created by the Factory with its id, set up
    // through its settings page (CreateConfiguration, the user's entries, SaveConfig into its storage), then Load.
    public static class Crm
    {
        public static T Create<T>(App app, string id) where T : ICrmAddin
        {
            Assert.Contains(TypeEnumerator2.CrmAddins, e => e.Type == typeof(T));
            app.Scope.Resolve<IKeyValueStorageFactory>().DeleteCrmAddinStorage(id).Wait();
            return (T)app.Scope.Resolve<ICrmAddinFactory>().CreateCrmAddin(typeof(T), id);
        }

        public static IKeyValueStorage Storage(App app, string id) => app.Scope.Resolve<IKeyValueStorageFactory>().GetCrmAddinStorage(id);

        // Fills the settings page as a user would: text boxes by label, then any further steps, then saves it.
        public static void Configure(App app, ICrmAddin addin, Dictionary<string, string> texts, Action<BaseControl[]> more = null)
        {
            var cfg = addin.CreateConfiguration();
            cfg.LoadConfig(Storage(app, addin.Id)).Wait();
            foreach (var t in texts)
                cfg.Controls.OfType<TextBox>().Single(c => c.Label == t.Key).Value = t.Value;
            more?.Invoke(cfg.Controls);
            cfg.SaveConfig(Storage(app, addin.Id)).Wait();
        }

        public static T Control<T>(BaseControl[] controls, string label) where T : BaseControl => controls.OfType<T>().Single(c => c.Label == label);

        // Reads a whole cached sync through the add-in's cursor.
        public static List<CursorOperation> Sync(ICursorFeature addin, bool startFromTheBeginning = true)
        {
            var cursor = addin.GetCursor(new CursorParameters { StartFromTheBeginning = startFromTheBeginning });
            var all = new List<CursorOperation>();
            using (var cts = new CancellationTokenSource(20000))
            {
                CursorOperation[] page;
                while ((page = cursor.MoveNext(cts.Token).Result).Length > 0)
                    all.AddRange(page);
            }
            return all;
        }

        public static SearchParameters ByNumber(string tel, int areaId) =>
            new SearchParameters { TelephoneNumber = AreaProvider.Default.CreateNumber(tel, AreaProvider.Default.FindAreaById(areaId)), Count = 20 };

        public static SearchParameters ByName(params string[] names) => new SearchParameters { Names = names, Count = 20 };

        public static Exception Error(Action a)
        {
            var e = Assert.ThrowsAny<Exception>(a);
            return e is AggregateException ag ? ag.Flatten().InnerException : e;
        }
    }
}
