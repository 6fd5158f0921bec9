/*
 * Exception whose message names the missing parameter, for example "Missing required parameter:
 * id".
 */
using System;

namespace Addin.Api.Exceptions
{
    public class MandatoryParameterMissingException : Exception
    {
        public MandatoryParameterMissingException(string mandatoryParameter)
            : base($"Missing required parameter: {mandatoryParameter}")
        {
        }
    }
}
