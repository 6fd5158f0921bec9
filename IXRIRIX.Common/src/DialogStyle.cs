/*
 * Dialog kinds and button layouts, from OkOnly (0) to InputDialog (5).
 */
namespace IXRIRIX.Common;

public enum DialogStyle
{
    OkOnly = 0,
    YesNo = 1,
    YesNoCancel = 2,
    OkCancel = 3,
    OpenDialog = 4,
    InputDialog = 5
}
