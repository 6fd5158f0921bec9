/*
 * Sound cues None (0), Ringback, Busy, Ringing and Waiting.
 */
namespace IXRIRIX.Common;

public enum Sounds
{
	None = 0,
	Ringback = 1,
	Busy = 2,
	Ringing = 3,
	Waiting = 4
}
