/*
 * Unmonitor kinds Soft (0), Hard (1) and Unwanted (2).
 */
namespace IXRIRIX.Common;

public enum UnmonitorKind
{
    Soft = 0,
    Hard = 1,
    Unwanted = 2
}
