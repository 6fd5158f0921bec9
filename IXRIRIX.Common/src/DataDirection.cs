/*
 * Data direction None, Sent or Received, where None is zero and the default.
 */
namespace IXRIRIX.Common;

public enum DataDirection
{
    None = 0,
    Sent = 1,
    Received = 2
}
