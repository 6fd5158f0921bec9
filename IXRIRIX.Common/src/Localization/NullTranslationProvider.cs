namespace IXRIRIX.Common.Localization;

/// <summary>
/// Translation Provider that doesn't do anything.
/// </summary>
public class NullTranslationProvider : ITranslationProvider
{
    /// <summary>
    /// Leaves the input untouched and returns false, so callers keep their own text.
    /// </summary>
    private class Translation : ITranslation
    {
        public bool Translate(ref string inputStr, bool isAccelerator, params object[] values)
        {
            //do nothing.
            return false;
        }
    }

    /// <inheritdoc />
    public ITranslation GetTranslator(Language lang, TranslatorKind translatorKind)
    {
        // Language and kind are ignored; each call returns a new instance.
        return new Translation();
    }
}
