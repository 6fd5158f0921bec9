/*
 * Kinds of message box: informational or error.
 */
namespace MyWebWindow.Native
{
    public enum MessageBoxType
    {
        Information,
        Error
    }
}
