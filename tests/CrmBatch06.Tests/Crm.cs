using System;
using System.Collections.Generic;
using System.Linq;
using Autofac;
using Domain.Tests;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Localization;
using IXRIRIX.Common.Storage;
using Xunit;

namespace CrmBatch06.Tests
{
    // An add-in as the program joins it: found by TypeEnumerator2, made by the Factory under its id, set up through its own
    // configuration page (controls filled in page order, so two boxes with one label take two entries) and saved to its
    // storage, then loaded.
    public static class Crm
    {
        public static T Create<T>(App app, string id, params (string Label, object Value)[] settings) where T : ICrmAddin
        {
            Assert.Contains(TypeEnumerator2.CrmAddins, e => e.Type == typeof(T));
            app.Scope.Resolve<IKeyValueStorageFactory>().DeleteCrmAddinStorage(id).Wait();
            var addin = (T)app.Scope.Resolve<ICrmAddinFactory>().CreateCrmAddin(typeof(T), id);
            var storage = Storage(app, id);
            var config = addin.CreateConfiguration();
            config.LoadConfig(storage).Wait();
            var used = new HashSet<BaseControl>();
            foreach (var (label, value) in settings)
            {
                var control = config.Controls.First(c => c.Label == label && used.Add(c));
                if (control is OptionButton b)
                    b.Selected = (bool)value;
                else if (control is OptionList l)
                    l.Value = value;
                else
                    control.Value = (string)value;
            }
            config.SaveConfig(storage).Wait();
            return addin;
        }

        public static IKeyValueStorage Storage(App app, string id) => app.Scope.Resolve<IKeyValueStorageFactory>().GetCrmAddinStorage(id);

        public static SearchParameters ByNumber(string tel) =>
            new SearchParameters { TelephoneNumber = AreaProvider.Default.CreateNumber(tel, AreaProvider.Default.FindAreaById(4420)), Count = 50 };

        public static SearchParameters ByName(params string[] names) => new SearchParameters { Names = names, Count = 50 };

        // Reads a whole cached sync through the add-in's cursor.
        public static List<CursorOperation> Sync(ICursorFeature addin)
        {
            var cursor = addin.GetCursor(new CursorParameters { StartFromTheBeginning = true });
            var all = new List<CursorOperation>();
            using (var cts = new System.Threading.CancellationTokenSource(20000))
            {
                CursorOperation[] page;
                while ((page = cursor.MoveNext(cts.Token).Result).Length > 0)
                    all.AddRange(page);
            }
            return all;
        }

        public static Exception Error(Action a)
        {
            var e = Assert.ThrowsAny<Exception>(a);
            return e is AggregateException ag ? ag.Flatten().InnerExceptions.First() : e;
        }
    }
}
