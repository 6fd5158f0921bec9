using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using CrmAddin.Legacy;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.IO;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Storage;

namespace LegacyHost
{
    // LegacyHost <authorized thumbprints> <log file>: lists the legacy add-ins as the bench does, then creates the first,
    // loads it, searches "turing" and "nobody", shows id 3 and reads the cache, printing what it got.
    public static class Program
    {
        public static void Main(string[] args)
        {
            var log = new FileLoggerTarget(new FileName(args[1]));
            Logger.AddTarget(log);
            Branding.Load(new DictionaryBranding(new Dictionary<string, object> { ["AuthorizedThumbprintsStringArray"] = args[0] }));
            var infos = WindowsLegacyClient.EnumerateAddinsSync();
            foreach (var info in infos)
                Console.WriteLine($"addin: {info.GetDescription()} | {info.Type.AssemblyLocation}");
            if (infos.Length == 0)
            {
                log.Flush();
                return;
            }
            var addin = new LegacyAddin("legacy-test", infos[0].Type, null);
            addin.Load(new MemoryKeyValueStorage()).Wait();
            Console.WriteLine("search: " + string.Join(", ", addin.Search(new SearchParameters { Names = new[] { "turing" }, Count = 10 }).Result.Select(Describe)));
            Console.WriteLine("search nobody: " + addin.Search(new SearchParameters { Names = new[] { "nobody" }, Count = 10 }).Result.Length);
            Console.WriteLine("show: " + string.Join(", ", addin.Search(new SearchParameters { Id = "3" }).Result.Select(Describe)));
            var cursor = addin.GetCursor(new CursorParameters { MaxPageSize = 2, StartFromTheBeginning = true });
            var ids = new List<string>();
            CursorOperation[] page;
            while ((page = cursor.MoveNext(CancellationToken.None).Result).Length > 0)
                ids.AddRange(page.Select(o => o.AddressBookRecord.Id));
            Console.WriteLine("cache: " + string.Join(",", ids));
            addin.Unload().Wait();
            addin.Dispose();
            log.Flush();
        }

        private static string Describe(AddressBookRecord r) =>
            r.Id + " " + string.Join(" / ", r.Fields.Where(f => f.Descriptor == AddressBookFieldDescriptor.ContactName || f.Descriptor == AddressBookFieldDescriptor.CompanyName).Select(f => f.Value));
    }
}
