/*
 * Noise reduction levels from None to High, where Low (1) is the audio default.
 */
namespace IXRIRIX.Common;

public enum NoiseReduction
{
    None = 0,
    Low = 1,
    Medium = 2,
    High = 3
}
