/*
 * Contacts to sync: None (the default), Favourites or All, each with display text.
 */
using System.ComponentModel;

namespace IXRIRIX.Common;

public enum SyncContactMethod
{
	[Description("None")] None = 0,
	[Description("Favourites")] Favourites = 1,
	[Description("All")] All = 2
}
