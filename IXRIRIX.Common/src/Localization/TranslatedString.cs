/*
 * Holds English text with format values and an accelerator flag, and translates lazily. Each
 * ToString call runs Translator.Default on a copy, so the stored text never changes and the
 * current translation is used. Implicit conversions let it pass as a string both ways, with null
 * mapping to null.
 */
namespace IXRIRIX.Common.Localization;

public class TranslatedString
{
    public string EngishValue { get; }
    public object[] Values { get; }
    public bool IsAccelerator { get; }

    public TranslatedString(string engishValue) : this(engishValue, false) { }

    public TranslatedString(string engishValue, params object[] values) : this(engishValue, false, values) { }

    public TranslatedString(string engishValue, bool isAccelerator, params object[] values)
    {
        EngishValue = engishValue;
        IsAccelerator = isAccelerator;
        Values = values;
    }

    public override string ToString()
    {
        string engishVal = EngishValue;
        Translator.Default.Translate(ref engishVal, IsAccelerator, Values);
        return engishVal;
    }

    public static implicit operator string(TranslatedString t)
    {
        return t?.ToString();
    }

    public static implicit operator TranslatedString(string str)
    {
        return str is null ? null : new TranslatedString(str);
    }
}
