using System;
using Newtonsoft.Json;

namespace CrmAddin.Monday.Api.Types
{
	/// <summary>
	/// Snake-case naming maps ItemsCount to "items_count" and BoardFolderId to "board_folder_id" in
	/// the JSON.
	/// </summary>
	[JsonObject(NamingStrategyType = typeof (Newtonsoft.Json.Serialization.SnakeCaseNamingStrategy))]
	public class Board
	{
		/// <summary>Behind workspace relation to another workspaces (not supported trough api)</summary>
		public Workspace Workspace { get; set; }

		/// <summary>The board's unique identifier.</summary>
		public string Id { get; set; }
		/// <summary>The board's name.</summary>
		public string Name { get; set; }
		public string Type { get; set; }
		/// <summary>The singular of board's nouns</summary>
		public string ItemTerminology { get; set; }
		/// <summary>The number of items on the board</summary>
		public int ItemsCount { get; set; }

		/// <summary>
		/// Null when the query did not request columns.
		/// </summary>
		public Column[] Columns { get; set; }
		/// <summary>The unique identifier of the folder the board resides in (if any)</summary>
		public string BoardFolderId { get; set; }
	}
}
