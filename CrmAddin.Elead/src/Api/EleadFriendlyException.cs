/*
 * An exception whose message is shown to the user for Elead failures, optionally carrying an error
 * code and the originating HttpResponseException as its inner exception.
 */
using System;
using IXRIRIX.Common.Exceptions;

namespace CrmAddin.Elead.Api
{
    [Serializable]
    internal class EleadFriendlyException : UserFriendlyException
    {
        #region Fields

        /// <summary>
        /// Set only by the constructor that takes an HttpResponseException; otherwise null.
        /// </summary>
        internal string Code { get; }

        #endregion

        #region Constructors

        public EleadFriendlyException(string message) : base(message)
        {

        }

        public EleadFriendlyException(string message, Exception innerException) : base(message, innerException)
        {

        }

        public EleadFriendlyException(string message, string code, HttpResponseException hrx) : base(message, hrx)
        {
            Code = code;
        }

        #endregion
    }
}
