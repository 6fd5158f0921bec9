using System;
using System.Linq;
using Autofac;
using Domain.Tests;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Localization;
using IXRIRIX.Common.Storage;

namespace CrmBatch04.Tests
{
    // Joins an add-in as the program does: created by the Factory with its id, its settings written through its own
    // configuration page into its storage, then loaded.
    public static class Crm
    {
        public static T Create<T>(App app, string id) where T : ICrmAddin =>
            (T)app.Scope.Resolve<ICrmAddinFactory>().CreateCrmAddin(typeof(T), id);

        public static IKeyValueStorage Storage(App app, string id) => app.Scope.Resolve<IKeyValueStorageFactory>().GetCrmAddinStorage(id);

        // Fills the add-in's settings page (label -> value) and saves it to the add-in's storage.
        public static IKeyValueStorage Configure(App app, ICrmAddin addin, params (string label, string value)[] values)
        {
            var storage = Storage(app, addin.Id);
            var config = addin.CreateConfiguration();
            config.LoadConfig(storage).Wait();
            foreach (var (label, value) in values)
                config.Controls.First(c => c.Label == label).Value = value;
            config.SaveConfig(storage).Wait();
            return storage;
        }

        public static T Loaded<T>(App app, string id, params (string label, string value)[] values) where T : ICrmAddin
        {
            var addin = Create<T>(app, id);
            addin.Load(Configure(app, addin, values)).Wait();
            return addin;
        }

        public static SearchParameters ByNumber(string tel, int areaId) =>
            new SearchParameters { TelephoneNumber = AreaProvider.Default.CreateNumber(tel, AreaProvider.Default.FindAreaById(areaId)), Count = 10 };

        public static SearchParameters ByName(params string[] names) => new SearchParameters { Names = names, Count = 10 };

        public static Exception Failure(Action action)
        {
            var e = Record(action);
            return e is AggregateException a ? a.Flatten().InnerExceptions.First() : e;
        }

        private static Exception Record(Action action)
        {
            try
            {
                action();
                return null;
            }
            catch (Exception e)
            {
                return e;
            }
        }
    }
}
