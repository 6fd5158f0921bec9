using System.ComponentModel;

namespace IXRIRIX.Common.Localization
{
    // AutoDetect resolves to the language of the current UI culture; the XZone values are branding-specific dictionaries.
    public enum Language
    {
        [Description("Auto detect")] AutoDetect = 0,
        [Description("English"), CultureName("en-GB")] English,
        [Description("English (UK)"), CultureName("en-GB")] EnglishUK,
        [Description("English (US)"), CultureName("en-US")] AmericanEnglish,
        [Description("Français"), CultureName("fr-FR")] French,
        [Description("Deutsch"), CultureName("de-DE")] German,
        [Description("Nederlands"), CultureName("nl-NL")] Dutch,
        [Description("Русский"), CultureName("ru-RU")] Russian,
        [Description("Español"), CultureName("es-ES")] Spanish,
        [Description("Slovenčina"), CultureName("sk-SK")] Slovak,
        [Description("Slovenščina"), CultureName("sl-SI")] Slovenian,
        [Description("Polski"), CultureName("pl-PL")] Polish,
        [Description("Srpski"), CultureName("sr-Latn-RS")] Serbian,
        [Description("Hrvatski"), CultureName("hr-HR")] Croatian,
        [Description("Čeština"), CultureName("cs-CZ")] Czech,
        [Description("Română"), CultureName("ro-RO")] Romanian,
        [Description("Italiano"), CultureName("it-IT")] Italian,
        [Description("Português"), CultureName("pt-PT")] Portuguese,
        [Description("XZone 1")] XZone1,
        [Description("XZone 2")] XZone2,
        [Description("XZone 3")] XZone3
    }
}
