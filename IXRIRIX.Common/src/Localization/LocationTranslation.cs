/*
 * Translates a string token by token. Each prepared token becomes a numbered placeholder. Each
 * token key is translated through the base translation, falling back to the token's value, and the
 * results are formatted back in. TranslationInfo then reapplies its changes. Always reports
 * success.
 */
using System.Collections.Generic;
using System.Linq;
using IXRIRIX.Common.Extensions;

namespace IXRIRIX.Common.Localization;

public class LocationTranslation : DefaultTranslation
{
    public LocationTranslation(Language lang, Dictionary<string, string> dict) : base(lang, dict)
    {
    }

    public override bool Translate(ref string inputStr, bool isAccelerator, params object[] values)
    {
        TranslationInfo info = new(Language, inputStr, isAccelerator);
        int index = 0;
        // The counter lines placeholders up with the parameter array only if ReplaceAll calls the
        // callback once per key, in key order.
        string newFormat = info.PreparedString.ReplaceAll(info.PreparedTokens.Keys, s => (index++).ToString().Brackets("{","}"));
        object[] parameters = info
            .PreparedTokens
            .Select(s => { string str = s.Key; return base.Translate(ref str, isAccelerator, values) ? str : s.Value;})
            .Cast<object>()
            .ToArray();
        string formatted = string.Format(newFormat, parameters);
        info.ApplyTo(ref formatted);
        inputStr = formatted;
        return true;
    }
}
