/*
 * Exception carrying the URL to dial; no custom message is passed to the base.
 */
using System;

namespace IXRIRIX.Common.Exceptions
{
	public class MakeCallThroughUiException : Exception
	{
		public MakeCallThroughUiException(string urlToDial)
		{
			UrlToDial = urlToDial;
		}

		public string UrlToDial { get; }
	}
}
