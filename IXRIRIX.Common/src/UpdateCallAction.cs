/*
 * Update rules keyed on whether the call exists, where AddIfNotExists is zero.
 */
namespace IXRIRIX.Common;

public enum UpdateCallAction
{
	AddIfNotExists = 0,
	IgnoreIfNotExists = 1,
	IgnoreIfExists = 2
}
