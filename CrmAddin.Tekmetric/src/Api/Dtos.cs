/*
 * Reply shapes for create and list calls: CreateResult carries the created object in Data, and
 * ListResponse holds one page of JSON objects plus whether it is the last page.
 */
using Newtonsoft.Json.Linq;

namespace CrmAddin.Tekmetric.Api
{
	public class CreateResult
	{
		public string Type { get; set; }

		public string Message { get; set; }

		public JToken Data { get; set; }

		public JObject Details { get; set; }
	}

	public class ListResponse
	{
		public JObject[] Content { get; set; }

		public bool Last { get; set; }
	}
}
