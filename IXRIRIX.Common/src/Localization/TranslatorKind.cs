namespace IXRIRIX.Common.Localization
{
    public enum TranslatorKind
    {
        Default = 0,
        Location = 1
    }
}
