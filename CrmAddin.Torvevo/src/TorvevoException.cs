/*
 * Carries an API error's messages and code. Only the internal constructor sets Code, which is
 * otherwise empty.
 */
using System;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.Extensions;

namespace CrmAddin.Torvevo
{
    /// <summary>
    /// Exception raised by the external API.
    /// </summary>
    public class TorvevoException : Exception
    {
        public string Code { get; } = "";

        private TorvevoException(string message, Exception innerException) : base(message, innerException)
        {
        }

        private TorvevoException(string message) : base(message)
        {
        }

        private TorvevoException() : base("An unknown error occurred")
        {
        }

        /// <summary>
        /// Messages are joined with newlines, so ["a", "b"] gives two lines, while a null or empty
        /// array gives the generic message.
        /// </summary>
        internal TorvevoException(string[] messages, string code) : base(messages == null || messages.Length == 0 ? "An unknown error occurred" : string.Join(Environment.NewLine, messages))
        {
            Code = code;
        }
    }
}
