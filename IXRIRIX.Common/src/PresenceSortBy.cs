/*
 * Presence sort order, where Name (1) is the default and Telephone is zero.
 */
namespace IXRIRIX.Common;

public enum PresenceSortBy
{
	Telephone = 0,
	Name = 1
}
