/*
 * Plain exception subclass offering the three usual constructors: empty, message only, and message
 * with an inner exception.
 */
using System;

namespace CrmAddin.HighLevel
{
    public class HighLevelException : Exception
    {
        public HighLevelException()
        {
        }

        public HighLevelException(string message) : base(message)
        {
        }

        public HighLevelException(string message, Exception inner) : base(message, inner)
        {
        }
    }
}
