/*
 * Exception for Odoo failures. Its message constructors replace newlines with spaces and apply
 * AddSuffix with "." before passing the message to the base class.
 */
using System;
using IXRIRIX.Common.Extensions;

namespace CrmAddin.Odoo.JsonRpc
{
    public class OdooException : Exception
    {
        public OdooException(string message) : base($"{message.Replace("\n", " ").AddSuffix(".", StringComparison.OrdinalIgnoreCase)}")
        {
        }

        public OdooException(string message, Exception innerException) : base(message.Replace("\n", " ").AddSuffix(".", StringComparison.OrdinalIgnoreCase), innerException)
        {
        }

        public OdooException()
        {
        }
    }
}
