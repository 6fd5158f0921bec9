/*
 * Exception type carrying only a message string, with no inner exception.
 */
using System;

namespace MyWebWindow
{
    public class DocumentErrorException : Exception
    {
        public DocumentErrorException(string message) : base(message)
        {
        }
    }
}
