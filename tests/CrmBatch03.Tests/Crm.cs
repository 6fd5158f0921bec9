using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Autofac;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Localization;
using IXRIRIX.Common.Storage;
using Domain.Tests;

namespace CrmBatch03.Tests
{
    // An add-in as the program joins it: made by the Factory under its id, set up through its own configuration page and
    // saved to its storage, then loaded.
    public static class Crm
    {
        public static T Create<T>(App app, string id, params (string Label, object Value)[] settings) where T : ICrmAddin
        {
            var addin = (T)app.Scope.Resolve<ICrmAddinFactory>().CreateCrmAddin(typeof(T), id);
            var storage = Storage(app, id);
            var config = addin.CreateConfiguration();
            if (config != null)
            {
                config.LoadConfig(storage).Wait();
                foreach (var (label, value) in settings)
                {
                    var control = config.Controls.Single(c => c.Label == label);
                    if (control is OptionButton b)
                        b.Selected = (bool)value;
                    else
                        control.Value = (string)value;
                }
                config.SaveConfig(storage).Wait();
            }
            addin.Load(storage).Wait();
            return addin;
        }

        public static IKeyValueStorage Storage(App app, string id) => app.Scope.Resolve<IKeyValueStorageFactory>().GetCrmAddinStorage(id);

        public static SearchParameters ByNumber(string tel) =>
            new SearchParameters { TelephoneNumber = AreaProvider.Default.CreateNumber(tel, AreaProvider.Default.FindAreaById(4420)), Count = 50 };

        public static SearchParameters ByName(params string[] names) => new SearchParameters { Names = names, Count = 50 };

        // Every record the add-in's cursor hands over from the beginning.
        public static List<AddressBookRecord> Sync(ICursorFeature addin)
        {
            var records = new List<AddressBookRecord>();
            using (var cts = new CancellationTokenSource(TimeSpan.FromSeconds(30)))
            {
                var cursor = addin.GetCursor(new CursorParameters { StartFromTheBeginning = true, MaxPageSize = -1 });
                CursorOperation[] ops;
                while ((ops = cursor.MoveNext(cts.Token).Result).Length > 0)
                    records.AddRange(ops.Where(o => o.OperationType == IXRIRIX.Common.CursorOperationType.Added).Select(o => o.AddressBookRecord));
                (cursor as IDisposable)?.Dispose();
            }
            return records;
        }

        public static Exception Inner(Exception e) => e is AggregateException a ? a.Flatten().InnerExceptions.First() : e;
    }
}
