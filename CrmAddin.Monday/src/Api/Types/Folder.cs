using Newtonsoft.Json;

namespace CrmAddin.Monday.Api.Types
{
	public class Folder
	{
		public string Id { get; set; }
		public string Name { get; set; }

		/// <summary>Folder the Folder resides in</summary>
		public Folder Parent { get; set; }
	}
}
