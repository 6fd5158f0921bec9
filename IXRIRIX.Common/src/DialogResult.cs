/*
 * Ok is an alias of Unknown (0), so the two compare equal, and the remaining values are 1, 2 and
 * 4.
 */
namespace IXRIRIX.Common;

public enum DialogResult
{
    Unknown = 0,
    Ok = Unknown,
    Cancel = 1,
    Yes = 2,
    No = 4
}
