namespace IXRIRIX.Common.Localization
{
    public interface ITranslation
    {
        // Replaces inputStr with its translation (formatted with values) and returns true, or leaves it and returns false.
        bool Translate(ref string inputStr, bool isAccelerator, params object[] values);
    }
}
