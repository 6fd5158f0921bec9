/*
 * Read and write capabilities for own profile and availability, as plain values rather than flags.
 */
namespace IXRIRIX.Common;

public enum PeerFeatureCap
{
    ReadMyProfile = 0,
    ReadMyAvailability = 1,
    WriteMyProfile = 2,
    WriteMyAvailability = 3
}
