namespace IXRIRIX.Common;

/// <summary>
/// Default creates a new view each time.
/// </summary>
public enum ViewCreationMethod
{
	Default = 0,
	SingleOfAType = 1,

	/// <summary>
	/// Take state into account when creating view instance. If a view of the same
	/// type and state already exists, do not create new instance - just show the
	/// existing one.
	/// </summary>
	SingleOfAState = 2
}
