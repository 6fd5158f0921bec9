/*
 * Adds automatic re-translation to view models. The static constructor subscribes once to the
 * default translator and fills the shared unit suffixes that TranslateDuration uses. Each instance
 * listens for language changes only while it is active, and on a change it passes every public
 * property to TranslateProperty. A changed property is translated again before the change
 * notification goes out, unless CancelNextTranslate has skipped that one time.
 */
using System;
using System.Linq;
using System.Reflection;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Localization;
using IXRIRIX.Common.Platform;

namespace IXRIRIX.Common.Presentation
{
    public abstract partial class TranslatableViewModel : ViewModelWithLifecycle
    {
        static TranslatableViewModel()
        {
            Translator.Default.LanguageChanged += StaticOnLanguageChanged;
            TranslateStatics();
        }

        private static void StaticOnLanguageChanged(object sender, System.EventArgs e)
        {
            // Every language change, not only those for active instances, rebuilds the suffixes
            // through UiContext.Execute; the static subscription is never removed.
            UiContext.Execute(TranslateStatics);
        }

        protected static String TranslateDuration(TimeSpan ts)
        {
            // Hours come from the truncated TotalHours, so days fold into the hours: 26 h 5 min 3
            // s gives "26h 5m 3s" with the default suffixes, and 45 s gives "45s".
            if (ts.TotalHours >= 1)
            {
                return $"{(int) ts.TotalHours}{TranslatedHours} {ts:%m}{TranslatedMinutes} {ts:%s}{TranslatedSeconds}";
            }

            if (ts.TotalMinutes >= 1)
            {
                return $"{ts:%m}{TranslatedMinutes} {ts:%s}{TranslatedSeconds}";
            }

            return $"{ts:%s}{TranslatedSeconds}";
        }

        protected static string TranslatedMinutes { get; private set; }

        protected static string TranslatedHours { get; private set; }

        protected static string TranslatedSeconds { get; private set; }

        private static void TranslateStatics()
        {
            // The translation of "hms" must be exactly three characters, one each for hours,
            // minutes and seconds; any other length falls back to the default letters so the
            // indexing below cannot fail.
            var text = "hms";
            Translator.Default.Translate(ref text, false, null);
            if (text.Length != 3)
            {
                text = "hms";
            }

            TranslatedHours = text[0].ToString();
            TranslatedMinutes = text[1].ToString();
            TranslatedSeconds = text[2].ToString();
        }

        private bool _translate = true;

        protected TranslatableViewModel()
        {
        }

        /// <summary>
        /// Deactivation removes the same handler that activation added, so an inactive model is not
        /// translated again on language changes.
        /// </summary>
        protected override void InnerDeactivate()
        {
            Translator.Default.LanguageChanged -= OnLanguageChanged;
        }

        protected override void InnerActivate()
        {
            Translator.Default.LanguageChanged += OnLanguageChanged;
        }

        protected virtual void OnLanguageChanged(object sender, System.EventArgs e)
        {
            Translate();
        }

        public void Translate(string propertyName = null)
        {
            if (propertyName != null)
            {
                TranslateProperty(this, GetType().GetProperty(propertyName));
            }
            else
            {
                GetType().GetProperties().ToList().ForEach(f => { TranslateProperty(this, f); });
            }
        }
        
        protected void CancelNextTranslate()
        {
            _translate = false;
        }

        /// <summary>
        /// The flag is reset after notifying, so CancelNextTranslate skips translation for one
        /// property change only.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName)
        {
            if (_translate)
            {
                Translate(propertyName);
            }

            base.OnPropertyChanged(propertyName);
            _translate = true;
        }
    }
}
