/*
 * Exception type carrying only a message string, with no inner exception or extra data.
 */
using System;

namespace MyWebWindow
{
    public class JavaScriptException : Exception
    {
        public JavaScriptException(string message) : base(message)
        {
        }
    }
}
