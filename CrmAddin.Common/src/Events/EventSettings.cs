using Newtonsoft.Json;
using System;
using System.Runtime.CompilerServices;

namespace CrmAddin.Common.Events
{
	/// <summary>
	/// Serialised pop-up filter settings; values are the option strings used by EventsConfigHelper
	/// and EventHelper.
	/// </summary>
	public class EventSettings
	{
		/// <summary>
		/// Which direction determines calls the addins emit events for.
		/// </summary>
		public virtual string Direction { get; set; }

		/// <summary>
		/// Which scope determines calls the addins emit events for.
		/// </summary>
		public virtual string Scope { get; set; }
		
		/// <summary>
		/// Types of calls that the addin emits events for.
		/// </summary>
		public virtual string[] CallTypes { get; set; } = Array.Empty<string>();

		/// <summary>
		/// Directions of calls that the addin emits events for.
		/// </summary>
		public virtual string[] CallDirections { get; set; } = Array.Empty<string>();
	}
}
