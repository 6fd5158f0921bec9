/*
 * Shows a settings section of dialing-method checkboxes and converts it to and from a
 * configuration string. The engine's capabilities decide which boxes are enabled. LoadConfig
 * parses the string and sets the checkboxes. SaveConfig reads them back into a new Configuration
 * and serializes it. Load attaches each box to the parent window. CreateContent groups the boxes
 * under one translated heading.
 */
using System.Collections.Generic;
using Addin.Dialing.X;
using MyWebWindow;
using IXRIRIX.Common;
using IXRIRIX.Common.Addin;
using IXRIRIX.Common.Addin.Dialing;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.X.Addin;
using IXRIRIX.Common.X.ConfigContent;
using IXRIRIX.Common.X.Extensions;
using StringExtensions = IXRIRIX.Common.Extensions.StringExtensions;

namespace Addin.Dialing.X
{
    public class ConfigControl : XBaseAddinConfigControl
    {
        private Configuration _cfg;
        private readonly ContentElementWrapper _cbDialingCheckBox;
        private readonly ContentElementWrapper _focusDialingCheckBox;
        private readonly ContentElementWrapper _screenReadDialing;

        public ConfigControl(IDialingAddinEngine engine) 
        {
            // On Mac the screen-read checkbox is never created, so _screenReadDialing stays null
            // and each later use of it is null-guarded.
            var isMac = Platform.Current.Kind == RuntimePlatformKind.Mac;

            _cbDialingCheckBox = ContentElement.CreateWithNewId("CheckBox").WithTitle("Clipboard dialing", true).CreateWrapper();
            // An unsupported method is disabled, not hidden; its checkbox is still created, loaded
            // and saved.
            _cbDialingCheckBox.UpdateEnabled(engine.SupportsClipboardDialing);

            if (!isMac)
            {
                _screenReadDialing = ContentElement.CreateWithNewId("CheckBox")
                    .WithTitle("ScreenRead dialing", true).CreateWrapper();
                _screenReadDialing.UpdateEnabled(engine.SupportsScreenReadDialing);
            }

            _focusDialingCheckBox = ContentElement.CreateWithNewId("CheckBox")
                .WithTitle("Focus Dialing", true).CreateWrapper();
            _focusDialingCheckBox.UpdateEnabled(engine.SupportsFocusDialing);
        }

        public override void LoadConfig(string config)
        {
            _cfg = Configuration.Load(config);

            _cbDialingCheckBox.UpdateValue(_cfg.ClipboardDialing);
            _focusDialingCheckBox?.UpdateValue(_cfg.FocusDialing);
            // On Mac this call is skipped, so the loaded OcrDialing value is neither shown nor
            // carried into the next save.
            _screenReadDialing?.UpdateValue(_cfg.OcrDialing);
        }

        public override string SaveConfig()
        {
            // A fresh Configuration is built instead of updating _cfg. AppDialing is always saved
            // as false, and an absent checkbox saves false through the ?? fallback.
            var cfg = new Configuration()
            {
                ClipboardDialing = _cbDialingCheckBox.RetrieveValue(false),
                FocusDialing = _focusDialingCheckBox?.RetrieveValue(false) ?? false,
                AppDialing = false,
                OcrDialing = _screenReadDialing?.RetrieveValue(false) ?? false
            };

            return cfg.Save();
        }

        public override void Load(WebWindow parent)
        {
            base.Load(parent);

            // The wrappers are bound to the window after base.Load has run; null wrappers are
            // skipped.
            _cbDialingCheckBox.Parent = parent;
            if (_focusDialingCheckBox != null) _focusDialingCheckBox.Parent = parent;
            if (_screenReadDialing != null) _screenReadDialing.Parent = parent;
        }

        public override IXRIRIX.Common.X.ConfigContent.Content[] CreateContent()
        {
            var list = new List<ContentElement>();

            // Display order is focus, clipboard, then screen-read, which differs from the order
            // the boxes are created in.
            if (_focusDialingCheckBox != null)
            {
                list.Add(_focusDialingCheckBox.Element);
            }

            list.Add(_cbDialingCheckBox.Element);

            if (_screenReadDialing != null)
            {
                list.Add(_screenReadDialing.Element);
            }

            // All boxes go into one section whose heading passes through Translate.
            return new[]
            {
                new Content("Dialing methods".Translate(), list.ToArray()),
            };
        }
    }
}
