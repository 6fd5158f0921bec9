/*
 * Plain data holders for postal addresses: an Address keeps each part as a string, and a
 * TypedAddress pairs one with a type label.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;

namespace CrmAddin.Teamleader.Api
{
	public class Address
	{
		public string Line1 { get; set; }
		public string City { get; set; }
		public string AreaLevelTwo { get; set; }
		public string Country { get; set; }
		public string PostalCode { get; set; }
	}

	public class TypedAddress
	{
		public string Type { get; set; }
		public Address Address { get; set; }
	}

}
