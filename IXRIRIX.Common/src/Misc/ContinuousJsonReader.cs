using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json.Linq;

namespace IXRIRIX.Common.Misc
{
    // Splits a byte stream into complete top-level JSON objects; a partial object waits for the next Append.
    public class ContinuousJsonReader
    {
        private readonly Decoder _decoder = Encoding.UTF8.GetDecoder();
        private readonly StringBuilder _buffer = new StringBuilder();

        public IEnumerable<JObject> Append(byte[] data, int count)
        {
            var chars = new char[_decoder.GetCharCount(data, 0, count)];
            _decoder.GetChars(data, 0, count, chars, 0);
            _buffer.Append(chars);

            var result = new List<JObject>();
            var text = _buffer.ToString();
            int depth = 0, start = -1, consumed = 0;
            var inString = false;
            var escaped = false;
            for (var i = 0; i < text.Length; i++)
            {
                var c = text[i];
                if (inString)
                {
                    if (escaped) escaped = false;
                    else if (c == '\\') escaped = true;
                    else if (c == '"') inString = false;
                    continue;
                }
                if (c == '"' && depth > 0) inString = true;
                else if (c == '{')
                {
                    if (depth++ == 0) start = i;
                }
                else if (c == '}' && depth > 0 && --depth == 0)
                {
                    result.Add(JObject.Parse(text.Substring(start, i - start + 1)));
                    consumed = i + 1;
                }
                else if (depth == 0) consumed = i + 1;
            }
            _buffer.Remove(0, consumed);
            return result;
        }
    }
}
