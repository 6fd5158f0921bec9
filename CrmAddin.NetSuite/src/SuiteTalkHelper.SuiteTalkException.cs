using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;

namespace CrmAddin.NetSuite
{
    /// <summary>
    /// An Exception reported by NetSuite
    /// </summary>
    [Serializable]
    public class SuiteTalkException : Exception
    {
        /// <summary>
        /// Creates an instance of the SuiteTalkException class
        /// </summary>
        public SuiteTalkException()
        {
        }

        /// <summary>
        /// Creates an instance of the SuiteTalkException class
        /// </summary>
        /// <param name="message">A message that describes the error</param>
        public SuiteTalkException(string message) : base(message)
        {
        }

        /// <summary>
        /// Creates an instance of the SuiteTalkException class
        /// </summary>
        /// <param name="message">A message that describes the error</param>
        /// <param name="innerException">The Exception that is the cause of the current exception, or a null reference (Nothing in Visual Basic) if no inner exception is specified.</param>
        public SuiteTalkException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Each detail goes into Data under its index (0, 1, 2…), which keeps the keys unique. A
        /// null array leaves Data empty and gives the message "(no details)".
        /// </summary>
        public SuiteTalkException(SuiteTalk.StatusDetail[] details): this(GetErrorMessage(details))
        {
            foreach (var detail in details ?? Enumerable.Empty<SuiteTalk.StatusDetail>())
            {
                // Code is an empty string when the service did not specify one.
                this.Data.Add(this.Data.Count, new SuiteTalkExceptionData
                {
                    AfterSubmitFailed = detail.afterSubmitFailed,
                    Code = detail.codeSpecified ? detail.code.ToString() : "",
                    Message = detail.message,
                    Type = detail.type.ToString()
                });
            }
        }

        /// <summary>
        /// This builds one line per detail: its own message when present, otherwise "type: code",
        /// with "Unspecified error" standing in for a missing code.
        /// </summary>
        private static string GetErrorMessage(SuiteTalk.StatusDetail[] details)
        {
            var ret = new StringBuilder();
            foreach (var detail in details ?? Enumerable.Empty<SuiteTalk.StatusDetail>())
            {
                if(!string.IsNullOrEmpty(detail.message))
                {
                    ret.AppendLine(detail.message);
                }
                else
                {
                    // " (after submit)" is added only when the flag is both specified and true.
                    ret.AppendLine($"{detail.type}: {(detail.codeSpecified ? detail.code.ToString() : "Unspecified error")}" + (detail.afterSubmitFailedSpecified && detail.afterSubmitFailed ? " (after submit)" : ""));
                }
            }

            // Every detail adds a line, so only a null or empty array leaves the builder empty.
            if (ret.Length == 0)
                return "(no details)";

            return ret.ToString();
        }

        /// <summary>
        /// Creates an instance of the SuiteTalkException class
        /// </summary>
        /// <param name="info">Serialized object data</param>
        /// <param name="context">Serialization context</param>
        protected SuiteTalkException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
