/*
 * Scrollbar display choices: shown as needed, always shown, or always hidden.
 */
namespace IXRIRIX.Common.Windows
{
	public enum ScrollbarMode
	{
		Auto,
		AlwaysVisible,
		AlwaysInvisible
	}
}
