using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CrmAddin.Dias;
using Domain.Tests;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using Xunit;

namespace CrmBatch02.Tests
{
    // DIAS Assurantie: the relations come from the office's CSV export (cached sync); records pop in the ToeDia program.
    [Collection("App")]
    public class DiasTests
    {
        private readonly App _app;

        public DiasTests(App app)
        {
            _app = app;
        }

        private Task<DiasAddin> Load(string csv) => Addins.Create<DiasAddin>(_app, c =>
        {
            c.Set("CSV file", csv);
            c.Set("ToeDia path", Path.Combine(_app.Home, "TOEDIA02.EXE"));
        });

        private static async Task<List<CursorOperation>> Sync(ICursorFeature addin, bool full)
        {
            var ops = new List<CursorOperation>();
            var cursor = addin.GetCursor(new CursorParameters { StartFromTheBeginning = full });
            CursorOperation[] page;
            while ((page = await cursor.MoveNext(CancellationToken.None)).Length > 0)
                ops.AddRange(page);
            return ops;
        }

        [Fact]
        public async Task CachesTheRelationsOfTheCsvExport()
        {
            Assert.Contains(TypeEnumerator2.CrmAddins, e => e.Type == typeof(DiasAddin));
            var csv = Path.Combine(_app.Home, "dias.csv");
            File.WriteAllLines(csv, new[]
            {
                "ImportID;ID;VoorvoegselAchternaam;Naam;AdresStraat;PostcodeCijfers;PlaatsNaam;Plaats;Tel;NaviTel1;NaviTel2;NaviTel3;NaviEmail1;NaviEmail2;Opnamedatum;Serviceafspraak",
                "501;1;;Visser Verzekeringen;Dorpsstraat 1;1234AB;Utrecht;Utrecht;;0301112233;;;;;;",
                "501;1;;Visser Verzekeringen;Dorpsstraat 1;1234AB;Utrecht;Utrecht;;0612223344;;;;;;",
                "502;2;;Smit Holding;Kerkweg 5;5678CD;Delft;Delft;;;;;;;;",
                "503;3;;Mulder BV;Laan 9;9012EF;Leiden;Leiden;;0715556677;;;;;;",
            });
            var addin = await Load(csv);

            var full = await Sync(addin, true);
            var delta = await Sync(addin, false);

            Assert.Equal(CursorOperationType.Reset, full[0].OperationType);
            var records = full.Skip(1).Select(o => o.AddressBookRecord).ToArray();
            Assert.Equal(new[] { "501:0301112233", "503:0715556677" }, records.Select(r => r.Id));
            Assert.Equal("Visser Verzekeringen", records[0].Field(FieldWellKnownName.CompanyName));
            Assert.Equal(new[] { "0301112233", "0612223344" }, records[0].Fields.Where(f => f.Descriptor.WellKnownName == FieldWellKnownName.Phone).Select(f => f.Value));
            Assert.Equal("Leiden", records[1].Field(FieldWellKnownName.City));
            Assert.Empty(delta);
        }

        [Fact]
        public async Task ACancelledRunLeavesTheUnreadRelationsToTheNextDelta()
        {
            var csv = Path.Combine(_app.Home, "dias3.csv");
            File.WriteAllLines(csv, new[] { "header" }.Concat(Enumerable.Range(1, 200000).Select(i => $"{i};1;;Relatie {i};Weg 1;1111AA;Ede;Ede;;0318{i:D6};;;;;;")));
            File.SetLastWriteTimeUtc(csv, DateTime.UtcNow.AddMinutes(-1));
            var addin = await Load(csv);

            var cursor = addin.GetCursor(new CursorParameters { StartFromTheBeginning = true, MaxPageSize = 1 });
            Assert.Equal(CursorOperationType.Reset, (await cursor.MoveNext(CancellationToken.None)).Single().OperationType);
            await cursor.MoveNext(new CancellationToken(true));
            var delta = await Sync(addin, false);

            Assert.Equal(200001, delta.Count);
        }

        [Fact]
        public async Task OffersNoPopWithoutToeDia()
        {
            var csv = Path.Combine(_app.Home, "dias2.csv");
            File.WriteAllLines(csv, new[] { "header", "601;1;;Bos;Weg 1;1111AA;Ede;Ede;;0318123456;;;;;;" });
            var addin = await Load(csv);

            var record = (await Sync(addin, true)).Last().AddressBookRecord;

            Assert.Empty(addin.GetActions(record));
        }
    }
}
