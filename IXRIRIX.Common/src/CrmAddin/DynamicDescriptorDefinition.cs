/*
 * Fills a text template with values taken from a JSON token: a one-based index, a property's name
 * and value, JSON paths selected under the token, and the token itself. Which placeholders get
 * real values depends on the token's type.
 */
using Newtonsoft.Json.Linq;
using System;

namespace IXRIRIX.Common.CrmAddin
{
    public class DynamicDescriptorDefinition
    {
        public AddressBookFieldDescriptor BaseDescriptor { get; set; }

        public string Selector { get; set; }

        public string AbfdIdExpression { get; set; }

        public string AbfValueExpression { get; set; }

        public static string EvaluateExpression(JToken token, int index, string expression)
        {
            // The index is shown one-based, so index 0 turns "@(index)" into "1".
            var result = expression.Replace("@(index)", (index + 1).ToString());
            // A property fills both name and value, and a value that is not a scalar is written as
            // its JSON text. A string token fills only value. Any other token, or null, clears
            // both placeholders to empty.
            if (token?.Type == JTokenType.Property)
            {
                var jp = (JProperty)token;
                result = result
                    .Replace("@(name)", jp.Name)
                    .Replace("@(value)", jp.Value is JValue ? (string)jp.Value : jp.Value.ToString());
            }
            else if (token?.Type == JTokenType.String)
                result = result.Replace("@(value)", (string)token);
            else
                result = result
                    .Replace("@(name)", "")
                    .Replace("@(value)", "");

            // Each "@(path:{p})" is replaced by the result of token.SelectToken(p) as a string, or
            // by empty text when nothing matches.
            result = System.Text.RegularExpressions.Regex.Replace(result, @"(@\(path:{)(.*?)(}\))", m => (string)token?.SelectToken(m.Groups[2].Value) ?? "");

            // Objects and properties clear "@(token)", and other token types are cast to string in
            // its place.
            if (token?.Type == JTokenType.Object || token?.Type == JTokenType.Property)
                result = result.Replace("@(token)", "");
            else
                result = result.Replace("@(token)", (string)token);

            return result;
        }
    }
}
