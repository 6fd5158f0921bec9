/*
 * Feature areas numbered contiguously from Telephony (0) to Network (8).
 */
namespace IXRIRIX.Common;

public enum FeatureType
{
    Telephony = 0,
    Peer = 1,
    Audio = 2,
    Video = 3,
    CallHistory = 4,
    Chat = 5,
    ProfileSettings = 6,
    Agent = 7,
    Network = 8
}
