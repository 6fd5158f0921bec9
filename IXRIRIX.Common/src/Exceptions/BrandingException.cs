/*
 * Exception that only carries the message string it is given.
 */
using System;

namespace IXRIRIX.Common.Exceptions
{
	public class BrandingException : Exception
	{
		public BrandingException(string msg) : base(msg)
		{
		}
	}
}
