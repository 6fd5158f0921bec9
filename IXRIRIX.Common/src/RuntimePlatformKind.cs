namespace IXRIRIX.Common
{
	/// <summary>
	/// Generic is used when no specific operating system applies.
	/// </summary>
	public enum RuntimePlatformKind
	{
		Generic = 0,
		Windows = 1,
		Android = 2,
		iOS = 3,
		Mac = 4,
		// The Windows Store (packaged) build of the Windows app.
		BriaWindowsStore = 5
	}
}
