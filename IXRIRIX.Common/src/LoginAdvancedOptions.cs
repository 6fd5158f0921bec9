/*
 * Bit flags that combine with the | operator, for example UseProxy | IgnoreInvalidCertificates
 * gives 0x6.
 */
using System;

namespace IXRIRIX.Common;

[Flags]
public enum LoginAdvancedOptions
{
	None = 0,
	XsiConnectionMethod = 0x1,
	UseProxy = 0x2,
	IgnoreInvalidCertificates = 0x4,
	XsiDirectoryMode = 0x8
}
