/*
 * Presence grouping options, where Department (1) rather than None (0) is the default.
 */
namespace IXRIRIX.Common;

public enum PresenceGroupBy
{
	None = 0,
	Department = 1,
	Location = 2,
	Group = 3
}
