/*
 * Codec bit flags, so H264 | VP8 gives 0xA and names both codecs.
 */
using System;

namespace IXRIRIX.Common;

[Flags]
public enum VideoCodecs
{
	None = 0,
	H263 = 0x1,
	H264 = 0x2,
	I420 = 0x4,
	VP8 = 0x8
}
