/*
 * Lists whether a Blynclight device is attached, detached or not yet known.
 */
namespace Addin.Blynclight
{
    public enum AttachedState
    {
        Unknown,
        Attached,
        Detached,
    }
}
