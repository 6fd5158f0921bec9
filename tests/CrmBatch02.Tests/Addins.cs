using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using Domain.Tests;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Localization;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Storage;
using IXRIRIX.Domain.Models;

namespace CrmBatch02.Tests
{
    // An add-in as the program joins it: created by the factory under a new id, its settings written through its own
    // configuration controls to its storage, then loaded.
    public static class Addins
    {
        public static async Task<T> Create<T>(App app, Action<BaseControl[]> settings) where T : ICrmAddin
        {
            var id = typeof(T).Name + Guid.NewGuid().ToString("N");
            var addin = (T)app.Scope.Resolve<ICrmAddinFactory>().CreateCrmAddin(typeof(T), id);
            var storage = app.Scope.Resolve<IKeyValueStorageFactory>().GetCrmAddinStorage(id);
            var config = addin.CreateConfiguration();
            await config.LoadConfig(storage);
            settings(config.Controls);
            await config.SaveConfig(storage);
            await addin.Load(storage);
            return addin;
        }

        public static void Set(this BaseControl[] controls, string label, string value) => controls.Single(c => c.Label == label).Value = value;

        // A search typed in the address book.
        public static SearchParameters Query(string query) => new SearchParametersModel(query).ToSearchParameters();

        // A caller lookup, as the CRM manager asks for a call's number.
        public static SearchParameters Number(string tel) => new SearchParameters { TelephoneNumber = AreaProvider.Default.CreateNumber(tel, null), Count = 10, WithPictures = true };

        public static string Field(this AddressBookRecord record, FieldWellKnownName name) =>
            record.Fields.FirstOrDefault(f => f.Descriptor.WellKnownName == name)?.Value as string;

        // Reads a whole cached sync through the add-in's cursor.
        public static List<CursorOperation> Sync(ICursorFeature addin)
        {
            var cursor = addin.GetCursor(new CursorParameters { StartFromTheBeginning = true });
            var all = new List<CursorOperation>();
            using (var cts = new CancellationTokenSource(20000))
            {
                CursorOperation[] page;
                while ((page = cursor.MoveNext(cts.Token).Result).Length > 0)
                    all.AddRange(page);
            }
            return all;
        }
    }
}
