/*
 * Refers to an item by its type and id.
 */
using System;

namespace CrmAddin.Teamleader.Api
{
	public class TypeIdTuple
	{
		public string Type { get; set; }

		public string Id { get; set; }
	}
}
