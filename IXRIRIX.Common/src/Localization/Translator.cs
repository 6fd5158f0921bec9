using System;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace IXRIRIX.Common.Localization
{
    // The application's translator: one provider, one chosen language (AutoDetect follows the UI culture).
    public class Translator
    {
        private readonly object _sync = new object();
        private ITranslationProvider _provider;
        private Language _language = Language.AutoDetect;
        private ITranslation _translation;

        public static Translator Default { get; } = new Translator(new NullTranslationProvider());

        public Translator(ITranslationProvider provider)
        {
            _provider = provider;
        }

        public static void Initialize(ITranslationProvider provider)
        {
            lock (Default._sync)
            {
                Default._provider = provider;
                Default._translation = null;
            }
            Default.LanguageChanged?.Invoke(Default, System.EventArgs.Empty);
        }

        public event EventHandler LanguageChanged;

        public Language Language
        {
            get => _language;
            set
            {
                if (_language == value) return;
                lock (_sync)
                {
                    _language = value;
                    _translation = null;
                }
                LanguageChanged?.Invoke(this, System.EventArgs.Empty);
            }
        }

        public Language ResolvedLanguage => _language != Language.AutoDetect ? _language : FromCulture(CultureInfo.CurrentUICulture);

        public bool Translate(ref string inputStr, bool isAccelerator = false, params object[] values)
        {
            ITranslation translation;
            lock (_sync)
            {
                if (_translation == null)
                {
                    try
                    {
                        _translation = _provider.GetTranslator(ResolvedLanguage, TranslatorKind.Default);
                    }
                    catch (NotSupportedException)
                    {
                        _translation = new NullTranslationProvider().GetTranslator(ResolvedLanguage, TranslatorKind.Default);
                    }
                }
                translation = _translation;
            }
            return translation.Translate(ref inputStr, isAccelerator, values);
        }

        // The language whose CultureName matches the culture exactly, else by two-letter code, else English.
        public static Language FromCulture(CultureInfo culture)
        {
            var fields = typeof(Language).GetFields(BindingFlags.Public | BindingFlags.Static)
                .Select(f => new { Lang = (Language)f.GetValue(null), Names = f.GetCustomAttributes<CultureNameAttribute>().Select(a => a.Name).ToArray() })
                .ToArray();
            var exact = fields.FirstOrDefault(f => f.Names.Any(n => string.Equals(n, culture.Name, StringComparison.OrdinalIgnoreCase)));
            if (exact != null) return exact.Lang;
            var byLang = fields.FirstOrDefault(f => f.Names.Any(n => n.StartsWith(culture.TwoLetterISOLanguageName + "-", StringComparison.OrdinalIgnoreCase)));
            return byLang?.Lang ?? Language.English;
        }
    }
}
