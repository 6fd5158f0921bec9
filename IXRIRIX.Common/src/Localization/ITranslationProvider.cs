namespace IXRIRIX.Common.Localization
{
    public interface ITranslationProvider
    {
        ITranslation GetTranslator(Language lang, TranslatorKind translatorKind);
    }
}
