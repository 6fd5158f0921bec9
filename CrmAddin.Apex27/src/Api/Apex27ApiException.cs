/*
 * Defines the exception thrown for Apex27 API errors and the shape of the error body it is built
 * from.
 */
using System;

namespace CrmAddin.Apex27.Api
{
    public class Apex27ApiException : Exception
    {
        /// <summary>
        /// The message is null when no error body was deserialized.
        /// </summary>
        public Apex27ApiException(ErrorResponse error, Exception inner) : base(error?.message, inner)
        {
        }
    }

    public class ErrorResponse
    {
        public bool success {get;set;}
        public string message {get;set;}
        public string[] errors {get;set;}
    }
}
