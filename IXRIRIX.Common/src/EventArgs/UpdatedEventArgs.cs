/*
 * Event data carrying one UpdateResult, set by the constructor and read-only afterwards.
 */
using System;
using IXRIRIX.Common.Misc;

namespace IXRIRIX.Common.EventArgs
{
	public class UpdatedEventArgs : System.EventArgs
	{
		public UpdateResult UpdateResult { get; }

		public UpdatedEventArgs(UpdateResult updateResult)
		{
			UpdateResult = updateResult;
		}
	}
}
