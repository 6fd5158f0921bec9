/*
 * Product name, version string and licenses returned by IAddinHost.GetVersion.
 */
using IXRIRIX.Common.Core;

namespace IXRIRIX.AddinHost.Models
{
	public class VersionModel
	{
		public string ProductName { get; set; }
		public string ProductVersion { get; set; }
		public License[] Licenses { get; set; }
	}
}
