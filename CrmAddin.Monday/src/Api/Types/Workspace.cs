using Newtonsoft.Json;

namespace CrmAddin.Monday.Api.Types
{
	/// <summary>A workspace; <see cref="Main"/> fakes the 'Main' workspace</summary>
	public class Workspace
	{
		/// <summary>The workspace's unique identifier.</summary>
		public string Id { get; set; }

		/// <summary>The workspace's name.</summary>
		public string Name { get; set; }

		/// <summary>
		/// Main has no Id, so code comparing ids must not expect one for it, and it is a single
		/// shared instance.
		/// </summary>
		internal static readonly Workspace Main = new Workspace { Name = "Main" };
	}
}
