/*
 * Coarse call states from None (0) through Held (3), plus Other (4).
 */
namespace IXRIRIX.Common;

public enum SimpleCallState
{
	None = 0,
	Ringing = 1,
	Connected = 2,
	Held = 3,
	Other = 4
}
