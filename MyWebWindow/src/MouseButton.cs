/*
 * Mouse button codes, with Unknown as -1 for unrecognized buttons.
 */
using MyWebWindow.Extensions;
using MyWebWindow.Native;

namespace MyWebWindow
{
    public enum MouseButton
    {
        Unknown = -1,
        Left = 0,
        Wheel = 1,
        Right = 2,
        Back = 3,
        Forward = 4
    }
}
