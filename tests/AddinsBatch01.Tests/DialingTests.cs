extern alias desktop;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Addin.Dialing;
using Addin.Dialing.Engine.Windows;
using Autofac;
using Domain.Tests;
using IXRIRIX.Common;
using IXRIRIX.Common.Addin.Dialing;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.X.Extensions;
using IXRIRIX.Domain.Managers;
using IXRIRIX.Domain.Models;
using TesseractOCR.Exceptions;
using Xunit;
using Window = desktop::IXRIRIX.Common.Windows.Native.Window;

namespace AddinsBatch01.Tests
{
    [Collection("App")]
    public class DialingTests
    {
        private readonly App _app;

        public DialingTests(App app)
        {
            _app = app;
        }

        private WindowsXDialingAddin Enable(Configuration cfg)
        {
            var addin = Addins.Get<WindowsXDialingAddin>(_app, BaseDialingAddin.AddinId);
            Addins.Enable(_app, addin, cfg.Save());
            // The engine takes the clipboard as it finds it when it starts; only what is copied after that is offered.
            Thread.Sleep(1000);
            return addin;
        }

        // The numbers the program offers to dial (its compose-call notifications).
        private string[] Offered() => _app.Scope.Resolve<INotificationManager>().Notifications
            .Select(n => n.Payload).OfType<ComposeCallModel>().Select(c => c.Text).ToArray();

        // The outgoing call to this national number, in whatever form the demo phone dialled it.
        private MergedCallModel Dialled(string national) => _app.Session.MergedCallHub.MergedCalls
            .FirstOrDefault(c => c.Direction == CallDirection.Outgoing && (c.CalledContact?.DialString ?? "").EndsWith(national));

        [Fact]
        public void ACopiedNumberIsOfferedAndDialled()
        {
            var addin = Enable(new Configuration { ClipboardDialing = true });
            try
            {
                Platform.Current.CopyToClipboard("+44 20 7946 0553");
                App.Until(() => Offered().Contains("+442079460553"));

                _app.Scope.Resolve<IMergedCallHubManager>().MakeCall("+442079460553").Wait();
                App.Until(() => Dialled("2079460553")?.CallState == CallState.Ringing);
                _app.Session.MergedCallHub.Hangup(Dialled("2079460553")).Wait();
            }
            finally
            {
                Addins.Disable(_app, addin);
            }
        }

        [Fact]
        public void ANumberInTheFocusedFieldIsDialledFromItsBar()
        {
            Window.Focused = new Window("Edit", "+44 20 7946 0554");
            var addin = Enable(new Configuration { FocusDialing = true });
            try
            {
                FocusDialingForm bar = null;
                App.Until(() => (bar = Bar()) != null);
                Assert.Equal("+442079460554", bar.Tel);

                UiContext.Execute(() => ((Button)bar.Controls.Find("makeCallButton", true).Single()).PerformClick());
                App.Until(() => Dialled("2079460554")?.CallState == CallState.Ringing);
                _app.Session.MergedCallHub.Hangup(Dialled("2079460554")).Wait();
            }
            finally
            {
                Window.Focused = null;
                Addins.Disable(_app, addin);
            }
        }

        // The floating call bar beside the focused field, while it shows.
        private static FocusDialingForm Bar()
        {
            FocusDialingForm bar = null;
            UiContext.Execute(() => bar = Application.OpenForms.OfType<FocusDialingForm>().FirstOrDefault(f => f.Visible));
            return bar;
        }

        [Fact]
        public void TheSettingsPageSavesTheWaysTicked()
        {
            var addin = Addins.Get<WindowsXDialingAddin>(_app, BaseDialingAddin.AddinId);
            try
            {
                var page = Addins.Enable(_app, addin, new Configuration { FocusDialing = true }.Save(), p =>
                {
                    var boxes = p.CreateContent().SelectMany(c => c.Elements).ToArray();
                    Assert.Equal(new[] { "Focus Dialing", "Clipboard dialing", "ScreenRead dialing" }, boxes.Select(b => b.GetTitle()));
                    Assert.Equal(new[] { true, false, false }, boxes.Select(b => b.GetValue(false)));
                    boxes[1].SetValue(true);
                });

                var saved = Configuration.Load(_app.Session.GetConfigurationBlob().Addins[BaseDialingAddin.AddinId].Configuration);
                Assert.True(saved.FocusDialing);
                Assert.True(saved.ClipboardDialing);
                Assert.False(saved.OcrDialing);
            }
            finally
            {
                Addins.Disable(_app, addin);
            }
        }

        [Fact]
        public void CopiedTextWithNoNumberPlacesNoCall()
        {
            var addin = Enable(new Configuration { ClipboardDialing = true });
            try
            {
                var offered = Offered();
                var calls = _app.Session.MergedCallHub.MergedCalls.Count();
                Platform.Current.CopyToClipboard("see you at nine");
                Thread.Sleep(1500);

                Assert.Equal(offered, Offered());
                Assert.Equal(calls, _app.Session.MergedCallHub.MergedCalls.Count());

                // The engine was watching: the next copy, a number, is offered.
                Platform.Current.CopyToClipboard("+44 20 7946 0555");
                App.Until(() => Offered().Contains("+442079460555"));
            }
            finally
            {
                Addins.Disable(_app, addin);
            }
        }

        // A language-data folder for the screen-read form's reader, holding these data files.
        private string TessData(params string[] files)
        {
            var folder = Directory.CreateDirectory(Path.Combine(_app.Home, "tessdata" + System.Guid.NewGuid().ToString("N"))).FullName;
            foreach (var f in files)
                File.WriteAllText(Path.Combine(folder, f), "");
            return folder;
        }

        // With no English data in the folder the reader fails as it is made, as with no folder, instead of being made
        // without an engine and failing on the first screen read.
        [Fact]
        public void ScreenReadWithoutLanguageDataFailsAsItStarts()
        {
            Assert.Throws<TesseractException>(() => new Ocr(TessData()));
        }

        // The English data that the add-in extracts (eng.traineddata) starts the reader, which reads a capture: a blank
        // one (96 dpi, as a Windows screenshot) holds no number.
        [Fact]
        public void ScreenReadReadsWithTheEnglishLanguageData()
        {
            using (var ocr = new Ocr(TessData("eng.traineddata")))
            using (var capture = new Bitmap(200, 50))
            {
                capture.SetResolution(96, 96);
                Assert.Null(ocr.ExtractNumber(capture));
            }
        }

        // Screen reading that cannot start (the language-data folder beside the program holds no data) leaves the
        // other sources on: a copied number is still offered.
        [Fact]
        public void ScreenReadThatCannotStartLeavesClipboardDialingOn()
        {
            Directory.CreateDirectory(BaseDialingAddin.TessDataFolder);
            var addin = Enable(new Configuration { ClipboardDialing = true, OcrDialing = true });
            try
            {
                Platform.Current.CopyToClipboard("+44 20 7946 0556");
                App.Until(() => Offered().Contains("+442079460556"));
            }
            finally
            {
                Addins.Disable(_app, addin);
                Directory.Delete(BaseDialingAddin.TessDataFolder, true);
            }
        }
    }
}
