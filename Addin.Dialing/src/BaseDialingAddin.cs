using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Forms;
using IXRIRIX.AddinHost;
using IXRIRIX.Common.Addin;
using IXRIRIX.Common.Addin.Dialing;
using IXRIRIX.Common.Analytics;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Misc;
using IXRIRIX.Common.Utils;

namespace Addin.Dialing
{
    // Dialing from what the user has in other applications: the engine watches the sources the configuration turns on.
    public abstract class BaseDialingAddin : AddinBase
    {
        public const string AddinId = "DialingAddin";
        public const string AddinDescription = "Dialing";

        // The screen-read form's Tesseract language data, next to the program.
        public static readonly string TessDataFolder = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "tessdata");

        private RunningTask _engineTask;

        protected BaseDialingAddin(IAddinHost addinHost, IDialingAddinEngine engine) : base(AddinId, AddinDescription)
        {
            AddinHost = addinHost;
            Engine = engine;
        }

        public IAddinHost AddinHost { get; }

        public IDialingAddinEngine Engine { get; }

        public override Task Load(string config)
        {
            if (config.IsNullOrEmpty())
                return Task.CompletedTask;

            var cfg = Configuration.Load(config);
            var cols = ((IDictionary<string, string>)DictionaryUtils.CreateStringDictionary())
                .AddInline("AppDialing", cfg.AppDialing.ToString())
                .AddInline("ClipboardDialing", cfg.ClipboardDialing.ToString())
                .AddInline("FocusDialing", cfg.FocusDialing.ToString())
                .AddInline("ScreenReadDialing", cfg.OcrDialing.ToString());
            Analyst.Current.TrackEvent("Addin.Dialing", cols);

            _engineTask = RunningTask.Start(token => Engine.RunForever(AddinHost, cfg, token));
            return Task.CompletedTask;
        }

        public override async Task Unload()
        {
            await (_engineTask?.CancelAndWait(true) ?? Task.CompletedTask);
            _engineTask = null;
        }
    }
}
