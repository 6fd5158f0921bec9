/*
 * Call actions a default can name, where Unknown is zero and so the default value.
 */
namespace IXRIRIX.Common;

public enum DefaultAction
{
    Unknown = 0,
    MakeCall = 1,
    Pickup = 2,
    Consult = 3,
    Transfer = 4,
    Deflect = 5,
    Conference = 6,
    ConferenceStart = 7,
    SendDigits = 8
}
