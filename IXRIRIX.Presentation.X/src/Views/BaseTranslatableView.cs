/*
 * Keeps a web-backed view's text in the current UI language. Construction subscribes to the
 * default translator's language-change event, and OnGone removes that subscription. Each language
 * change retitles the native window when OriginalTitle is set, then sends set_locale to the page.
 * The page's localize_phrases request is answered with a phrase-to-translation map, after which
 * OnTranslated marks the view as translated.
 */
using MyWebWindow;
using MyWebWindow.Native;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Localization;
using IXRIRIX.Common.Utils;
using IXRIRIX.Common.X.Extensions;
using IXRIRIX.Presentation.Fragments;

namespace IXRIRIX.Presentation.X.Views
{
    public abstract class BaseTranslatableView : BaseView
    {
        #region ctor

        public BaseTranslatableView(INativeWebWindow native)
            : base(native)
        {
            this.InitializeTranslation();
        }

        public BaseTranslatableView(NativeWindowConfiguration cfg)
            : base(cfg)
        {
            this.InitializeTranslation();
        }

        #endregion

        #region Protected virtual properties

        /// <summary>
        /// Untranslated window title; null leaves the native title untouched when the language
        /// changes.
        /// </summary>
        protected virtual string OriginalTitle => null;

        #endregion

        protected void Translate()
        {
            this.SendFromCSharp("set_locale", Translator.Default.ResolvedLanguage.ToString());
        }

        /// <summary>
        /// Supplies values for named placeholders during phrase translation; the base returns null
        /// for every name.
        /// </summary>
        protected virtual object GetTranslationParameter(string name)
        {
            return null;
        }

        [Callback("localize_phrases")]
        protected void OnLocalizePhrazes(EventData e)
        {
            var phrases = ((JArray) e.Payload["phrases"]).Select(s => s.ToString());
            // ToDictionary throws if the translated pairs repeat a key, and then neither the reply
            // nor OnTranslated happens.
            var localized = LocalizationUtils.TranslatePhrases(phrases, this.GetTranslationParameter)
                .ToDictionary(d => d.Key, d => d.Value);
            this.SendFromCSharp("localize_phrases", localized);

            this.OnTranslated();
        }

        /// <summary>
        /// Set on the first answered localize_phrases request and never cleared here.
        /// </summary>
        protected bool IsTranslated { get; private set; }

        /// <summary>
        /// Called when all phrases are translated.
        /// </summary>
        protected virtual void OnTranslated()
        {
            this.IsTranslated = true;
        }

        protected override void OnGone()
        {
            base.OnGone();
            Translator.Default.LanguageChanged -= this.OnLanguageChanged;
        }

        private void InitializeTranslation()
        {
            Translator.Default.LanguageChanged += this.OnLanguageChanged;
        }

        protected virtual void OnLanguageChanged(object sender, System.EventArgs e)
        {
            if (this.OriginalTitle != null)
            {
                this.NativeWebWindow.Title = this.OriginalTitle.Translate();
            }
            this.Translate();
        }
    }
}
