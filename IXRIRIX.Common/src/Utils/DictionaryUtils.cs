using System.Collections.Generic;

namespace IXRIRIX.Common.Utils
{
    public static class DictionaryUtils
    {
        public static Dictionary<string, string> CreateStringDictionary() => new Dictionary<string, string>();

        public static Dictionary<string, string> CreateStringDictionaryAndAdd(string key, string value) =>
            new Dictionary<string, string> { { key, value } };

        public static Dictionary<string, string> CreateDictionaryAndAdd(string key, string value) => CreateStringDictionaryAndAdd(key, value);
    }
}
