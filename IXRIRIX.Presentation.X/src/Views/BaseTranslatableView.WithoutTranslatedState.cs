/*
 * Keeps a web view's language in step with the shared Translator. Each view subscribes to
 * LanguageChanged when constructed and unsubscribes in OnGone. On a language change the window
 * title is retranslated when a subclass supplies one, and the page is sent the resolved locale.
 * The page then asks for phrase translations through the "localize_phrases" callback, and the
 * answer goes back as a phrase-to-text map.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using MyWebWindow;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Diagnostics;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Localization;
using IXRIRIX.Common.Utils;
using IXRIRIX.Common.X.Extensions;
using IXRIRIX.Presentation.Diagnostics;
using IXRIRIX.Presentation.ViewModels;

namespace IXRIRIX.Presentation.X.Views
{
    public abstract class BaseTranslatableView : BaseView
    {
        public BaseTranslatableView(MyWebWindow.Native.INativeWebWindow native)
            : base(native)
        {
            InitializeTranslation();
        }

        public BaseTranslatableView(MyWebWindow.Native.NativeWindowConfiguration cfg)
            : base(cfg)
        {
            InitializeTranslation();
        }

        protected virtual string OriginalTitle
        {
            get
            {
                return null;
            }
        }

        protected void Translate()
        {
            // The page receives the resolved language as a string and is expected to request its
            // phrases after it.
            this.SendFromCSharp("set_locale", Translator.Default.ResolvedLanguage.ToString());
        }

        protected virtual object GetTranslationParameter(string name)
        {
            return null;
        }

        [Callback("localize_phrases")]
        protected void OnLocalizePhrazes(EventData e)
        {
            // The page sends its phrases as a JSON array, and each element is converted to text
            // before translation.
            var phrazes = ((JArray)e.Payload["phrases"]);

            // GetTranslationParameter is passed in as the resolver for named parameters. The base
            // version returns null for every name, so subclasses must override it to fill values.
            var localized = LocalizationUtils.TranslatePhrases(phrazes.Select(s => s.ToString()), GetTranslationParameter).ToDictionary(d => d.Key, d => d.Value);

            this.SendFromCSharp("localize_phrases", localized);
        }

        protected override void OnGone()
        {
            base.OnGone();
            
            // Unsubscribing releases the shared Translator's reference to this closed view and
            // stops later language changes from messaging it.
            Translator.Default.LanguageChanged -= OnLanguageChanged;
        }

        private void InitializeTranslation()
        {
            Translator.Default.LanguageChanged += OnLanguageChanged;
        }

        protected virtual void OnLanguageChanged(object sender, System.EventArgs e)
        {
            // The title changes only when a subclass returns a non-null OriginalTitle.
            if (OriginalTitle != null)
            {
                NativeWebWindow.Title = OriginalTitle.Translate();
            }

            Translate();
        }
    }
}
