/*
 * Holds three add-in switches and converts them to and from a JSON string through Newtonsoft's
 * JsonConvert, with Load reading what Save writes.
 */
using Newtonsoft.Json;
using System;

namespace IXRIRIX.Common.Addin
{
	[Serializable]
	public class GraphAddinConfiguration
	{
		public bool FetchAvailability { get; set; }
		public bool AllowCalls { get; set; }
		public bool PublishOnACall { get; set; }


		public static GraphAddinConfiguration Load(string str) 
		{ 			
			return JsonConvert.DeserializeObject<GraphAddinConfiguration>(str);
		}

		public string Save() => JsonConvert.SerializeObject(this);
	}
}
