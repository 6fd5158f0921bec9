/*
 * Adds localisation to a web view by subscribing to Translator.Default.LanguageChanged in either
 * constructor and unsubscribing in OnGone. Translate sends the resolved language to the page, and
 * the page asks for phrase translations through "localize_phrases". Those phrases are translated
 * with GetTranslationParameter supplying placeholder values, then sent back, after which the view
 * is marked translated. A language change retitles the window and re-sends the locale.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.Localization;
using IXRIRIX.Common.Text;
using IXRIRIX.Common.Text.Formatters;
using IXRIRIX.Common.Utils;
using IXRIRIX.Common.X.Extensions;
using IXRIRIX.Presentation.Audio;
using IXRIRIX.Presentation.EventArgs;
using IXRIRIX.Presentation.Misc;
using MyWebWindow;
using MyWebWindow.Extensions;
using MyWebWindow.Native;
using IXRIRIX.Common.API.Presentation;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Collections;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Graphics.Default;
using IXRIRIX.Common.Graphics.Platform;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Preferences;
using IXRIRIX.Presentation.API;
using IXRIRIX.Presentation.Audio.Platform;
using IXRIRIX.Presentation.Branding;
using IXRIRIX.Presentation.Extensions;
using IXRIRIX.Presentation.Utils;

namespace IXRIRIX.Presentation.X.Views
{
    public abstract class BaseTranslatableView : BaseView
    {        
        public BaseTranslatableView(INativeWebWindow native) : base(native)
        {
            InitializeTranslation();
        }

        public BaseTranslatableView(NativeWindowConfiguration cfg) : base(cfg)
        {
            InitializeTranslation();
        }

        protected virtual string OriginalTitle => null;

        protected void Translate()
        {
            // The language is sent as its string form under "set_locale".
            this.SendFromCSharp("set_locale", Translator.Default.ResolvedLanguage.ToString());
        }

        protected virtual object GetTranslationParameter(string name)
        {
            return null;
        }

        [Callback("localize_phrases")]
        protected void OnLocalizePhrazes(EventData e)
        {
            // The payload's "phrases" array is turned into plain strings, one per token.
            var phrases = ((JArray) e.Payload["phrases"]).Select(s => s.ToString());
            var localization = LocalizationUtils
                .TranslatePhrases(phrases, GetTranslationParameter)
                .ToDictionary(d => d.Key, d => d.Value);

            this.SendFromCSharp("localize_phrases", localization);
            // IsTranslated is set only after the translations have been sent to the page.
            OnTranslated();
        }

        protected virtual void OnTranslated()
        {                       
            IsTranslated = true;
        }

        protected override void OnGone()
        {
            base.OnGone();
            Translator.Default.LanguageChanged -= OnLanguageChanged;
        }

        private void InitializeTranslation()
        {
            Translator.Default.LanguageChanged += OnLanguageChanged;
        }

        protected virtual void OnLanguageChanged(object sender, System.EventArgs e)
        {
            if (OriginalTitle != null)
            {
                // Subclasses that leave OriginalTitle null keep the current title.
                NativeWebWindow.Title = OriginalTitle.Translate();
            }

            Translate();
        }
    }
}
