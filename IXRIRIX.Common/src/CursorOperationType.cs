namespace IXRIRIX.Common;

/// <summary>
/// Describes a single change reported through a cursor; Reset means earlier items should be
/// discarded.
/// </summary>
public enum CursorOperationType
{
    /// <summary>
    /// Item was added.
    /// </summary>
    Added = 0,
    /// <summary>
    /// Item was changed.
    /// </summary>
    Changed = 1,
    /// <summary>
    /// Item was deleted.
    /// </summary>
    Deleted = 2,
    /// <summary>
    /// Cursor was reset.
    /// </summary>
    Reset = 3
}
