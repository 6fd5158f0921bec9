/*
 * Builds JavaScript source text from C# values: wrapper functions, a try/catch eval wrapper,
 * jQuery selectors and method-call strings whose arguments are escaped or JSON-serialized.
 * BuildInvokeStr is the core, and StringifyParameters decides how each argument becomes a literal.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using MyWebWindow.Extensions;
using Newtonsoft.Json;

namespace MyWebWindow.Utils
{
    /// <summary>
    /// Useful functionalities for dealing with JavaScript
    /// </summary>
    public static class JsUtils
    {
        public static string WrapTryCatch(string func)
        {
            // func is escaped into a string literal and evaluated; an exception yields a JSON
            // string with type '_error', message and stack instead of propagating to the caller.
            return MultilineEvalFunction($"try {{ return eval(\"{func.JavaScriptEncode()}\")}} catch (e) {{ return JSON.stringify({{type:'_error', message:e.message, stack:e.stack}}); }}");
        }

        /// <summary>
        /// Returns a JavaScript expression for jQuery selector
        /// </summary>
        /// <param name="selector"></param>
        /// <returns></returns>
        public static string JQuerySelector(string selector)
        {
            return $"$(\"{selector.JavaScriptEncode()}\")";
        }

        public static string MultilineEvalFunction(IEnumerable<string> lines)
        {
            // Lines are joined with newlines, so each needs its own semicolon when several
            // statements are given.
            return "(function() { " + string.Join(Environment.NewLine, lines) + " })()";
        }

        public static string MultilineEvalFunction(string multiline)
        {
            return "(function() { " + multiline + " })()";
        }

        public static IEnumerable<string> StringifyParameters(JsonSerializerSettings serializerSettings,
            params object[] parameters)
        {
            return parameters.Select(s =>
            {
                // Null becomes an empty string, so it reaches script as ""; enums become their
                // names and are then quoted like strings.
                if (s == null) s = string.Empty;
                if (s is bool b) return $"{b.ToString().ToLower()}";
                if (s.GetType().IsEnum) s = s.ToString();
                if (s is string p) return $@"""{p.JavaScriptEncode()}""";
                // A char or DateTime is serialized to JSON, so it arrives as a quoted string.
                if (s is char || s is DateTime) return JsonConvert.SerializeObject(s, serializerSettings);
                // Other value types are formatted with the invariant culture, so a double keeps
                // its decimal point.
                if (s.GetType().IsValueType) return Convert.ToString(s, CultureInfo.InvariantCulture);
                // Reference types become JSON text passed to JSON.parse, so an object with a = 1
                // renders JSON.parse("{\"a\":1}").
                return BuildInvokeStr(serializerSettings, "JSON.parse", JsonConvert.SerializeObject(s, serializerSettings));
            });
        }

        public static string BuildInvokeStr(JsonSerializerSettings serializerSettings, string method,
            params object[] parameters)
        {
            // Example: (settings, "setValue", "#x", 3.5) gives setValue("#x", 3.5).
            var parametersStr = StringifyParameters(serializerSettings, parameters);
            return $"{method}({String.Join(", ", parametersStr)})";
        }

        public static string BuildInvokeStrWithSemicolon(JsonSerializerSettings serializerSettings, string method,
            params object[] parameters)
        {
            return BuildInvokeStr(serializerSettings, method, parameters) + ";";
        }
    }
}
