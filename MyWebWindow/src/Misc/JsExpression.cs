/*
 * Builds a chain of JavaScript member accesses, method calls and assignments as text joined with
 * dots, and evaluates it in a WebWindow. Arguments are stringified through JsUtils when each link
 * is added. Example: new JsExpression("document").DotMethod("getElementById",
 * "x").DotProperty("value") renders document.getElementById("x").value;
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MyWebWindow.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MyWebWindow.Misc
{
    // ReSharper disable once InconsistentNaming
    public class JsExpression
    {
        private readonly List<string> _chain = new List<string>();
        private JsonSerializerSettings _serializerSettings;

        public static void InvokeMultiple(WebWindow dst, params JsExpression[] methods)
        {
            var js = JsUtils.MultilineEvalFunction(methods.Select(s => s.ToString()));
            dst.EvaluateJavaScript(js);
        }

        public JsExpression(string property)
        {
            DotProperty(property);
        }

        public JsExpression(string methodName, params object[] parameters)
        {
            DotMethod(methodName, parameters);
        }

        /// <summary>
        /// Settings apply only to links added after this call; the link added by the constructor
        /// was already stringified without them.
        /// </summary>
        public JsExpression WithJsonSerializationSettings(JsonSerializerSettings settings)
        {
            _serializerSettings = settings;
            return this;
        }

        public JsExpression DotPropertyAssignment(string property, object value)
        {
            // Produces for example value = 5 for ("value", 5); as a chain link it follows a dot
            // like any other link.
            _chain.Add($"{property} = {string.Join(", ", JsUtils.StringifyParameters(_serializerSettings, value))}");
            return this;
        }

        public JsExpression DotProperty(string property)
        {
            _chain.Add(property);
            return this;
        }

        public JsExpression DotMethod(string methodName, params object[] parameters)
        {
            _chain.Add(JsUtils.BuildInvokeStr(_serializerSettings, methodName, parameters));
            return this;
        }

        public JToken JInvoke(WebWindow dst)
        {
            var str = dst.EvaluateJavaScript(JsUtils.MultilineEvalFunction(new[]
            {
                "const result = " + ToString(),
                 "return JSON.stringify(result);"

            }));
            // An empty reply is parsed as an empty object instead of failing in JToken.Parse.
            if (string.IsNullOrEmpty(str)) str = "{}";
            return JToken.Parse(str);
        }

        public void Invoke(WebWindow dst)
        {
            // Assigning to a throwaway constant keeps the chain a statement and discards its
            // value.
            dst.EvaluateJavaScript(JsUtils.MultilineEvalFunction("const tmp = " + ToString()));
        }

        public override string ToString()
        {
            return String.Join(".", _chain) + ";";
        }
    }
}
