/*
 * Builds translators from the SQLite languages database. A Language is mapped to a column code and
 * a TranslatorKind to a table, and the whole column is loaded next to the en column. The rows
 * become a dictionary keyed by the prepared English text, which LocationTranslation or
 * DefaultTranslation then wraps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Localization;
using IXRIRIX.Localization.DataAccess;

namespace IXRIRIX.Localization
{
    public class SqliteTranslatorProvider : ITranslationProvider
    {
        public SqliteTranslatorProvider(string connectionString)
        {
            LanguagesDatabase = new LanguagesDatabase(connectionString);
        }

        internal LanguagesDatabase LanguagesDatabase { get; private set; }

        /// <summary>
        /// Maps each language to its column code; English maps to "uk", not to the "en" key column.
        /// Slovenian ("sl") and Czech ("cz") are Dictionary columns but not Location columns, so a
        /// Location translator for them fails in LanguagesDatabase with InvalidOperationException.
        /// </summary>
        private static readonly Dictionary<Language, string> Language2DbMap = new Dictionary<Language, string>
        {
            {Language.English, "uk"},
            {Language.AmericanEnglish, "us"},
            {Language.French, "fr"},
            {Language.German, "de"},
            {Language.Dutch, "nl"},
            {Language.Russian, "ru"},
            {Language.Spanish, "es"},
            {Language.Slovak, "sk"},
            {Language.Slovenian, "sl"},
            {Language.Polish, "pl"},
            {Language.Serbian, "sr"},
            {Language.Croatian, "hr"},
            {Language.Czech, "cz"},
            {Language.Romanian, "ro"},
            {Language.Italian, "it"},
            {Language.Portuguese, "pt"},
            {Language.XZone1, "xr"},
            {Language.XZone2, "xd"},
            {Language.XZone3, "xh"},
        };

        private static readonly Dictionary<TranslatorKind, string> TranslatorKind2TableName = new Dictionary<TranslatorKind, string>
        {
            {TranslatorKind.Default, "Dictionary"},
            {TranslatorKind.Location, "Location"},
        };

        public ITranslation GetTranslator(Language lang, TranslatorKind translatorKind)
        {
            string langName;
            if (Language2DbMap.TryGetValue(lang, out langName) == false)
                throw new NotSupportedException($"{lang} is not supported!");


            string tableName;
            if (TranslatorKind2TableName.TryGetValue(translatorKind, out tableName) == false)
                throw new NotSupportedException($"{translatorKind} is not supported!");

            var dbRecords = LanguagesDatabase.SelectAsDictionaryRowFrom(tableName, langName);

            // Keys are the en text run through TranslationInfo.Invariant(...).PreparedString. Rows
            // sharing a key are grouped and the first row's trimmed translation is kept, with a
            // null translation staying null.
            var dict = dbRecords.ToSafeDictionary(kp => TranslationInfo.Invariant(kp.Id).PreparedString, enumerable => enumerable.First().Translation?.Trim());
            return CreateTranslator(translatorKind, lang, dict);
        }

        /// <summary>
        /// Location gets a LocationTranslation, returned as a DefaultTranslation, and Default gets
        /// a plain DefaultTranslation.
        /// </summary>
        private DefaultTranslation CreateTranslator(TranslatorKind kind, Language lang, Dictionary<string, string> dict)
        {
            switch (kind)
            {
                case TranslatorKind.Location:
                    return new LocationTranslation(lang, dict);
                case TranslatorKind.Default:
                    return new DefaultTranslation(lang, dict);
                default:
                    throw new NotImplementedException(kind.ToString());
            }
        }
    }
}
