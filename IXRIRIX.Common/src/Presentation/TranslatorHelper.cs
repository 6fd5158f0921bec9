/*
 * Translates the current text of each item and writes the result back through the item's setter.
 * For each item it keeps a one-entry map from the last translated text back to its source. When
 * the method runs again on text that was already translated, it translates the source again rather
 * than the translation. Null or empty values are left as they are.
 */
using System;
using System.Collections.Generic;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Localization;
using IXRIRIX.Common.Platform;

namespace IXRIRIX.Common.Presentation
{
    public static class TranslatorHelper
    {
        public static void TranslateItems(TranslatableItem[] items,
            Dictionary<Object, Dictionary<String, String>> originalValues)
        {
            foreach (var c in items)
            {
                var current = c.Getter();
                if (!current.IsNullOrEmpty())
                {
                    Dictionary<String, String> originals;
                    if (!originalValues.TryGetValue(c, out originals))
                    {
                        originals = new Dictionary<String, String>();
                        originalValues[c] = originals;
                    }

                    String original;
                    // Example: source "A" translates to "B" and the map stores B→A. On the next
                    // call the getter returns "B", which reverts to "A" before translating, so the
                    // result is not translated twice.
                    if (originals.TryGetValue(current, out original))
                        current = original;

                    var translated = current;

                    Translator.Default.Translate(ref translated, false, c.Parameters);

                    originals.Clear();
                    originals[translated] = current;

                    c.Setter(translated);
                }
            }
        }
    }
}
