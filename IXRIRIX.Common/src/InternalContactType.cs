/*
 * Internal contact kinds from Extension (0) through VoiceProcessing (4).
 */
namespace IXRIRIX.Common;

public enum InternalContactType
{
	Extension = 0,
	User = 1,
	Agent = 2,
	Group = 3,
	VoiceProcessing = 4
}
