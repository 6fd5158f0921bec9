/*
 * Initial event carrying current calls, version and server time; the caller sets the payload, and
 * ServerTime defaults to local time when that payload is created.
 */
using System;
using IXRIRIX.Domain.Models;

namespace IXRIRIX.AddinHost.Models
{
	public class InitialEventModel : EventModel<InitialEventModel.PayloadModel>
	{
		public InitialEventModel() : base(EventType.Initial)
		{
		}

		public class PayloadModel
		{
			public MergedCallModel[] Calls { get; set; }
			public VersionModel Version { get; set; }
			public DateTime ServerTime { get; set; } = DateTime.Now;
		}
	}
}
