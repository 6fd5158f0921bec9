/*
 * Exception type for Clio REST failures; it adds nothing beyond the standard constructors.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;

namespace CrmAddin.Clio.Api
{
    [Serializable]
    public class ClioRestException : Exception
    {
        public ClioRestException()
        {
        }

        public ClioRestException(string message)
            : base(message)
        {
        }

        public ClioRestException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Serialization constructor needed by [Serializable] so that the exception can be rebuilt
        /// from SerializationInfo.
        /// </summary>
        protected ClioRestException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
