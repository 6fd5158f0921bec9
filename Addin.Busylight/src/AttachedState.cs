/*
 * Attachment states of the lamp; Unknown is the default value.
 */
namespace Addin.Busylight
{
    public enum AttachedState
    {
        Unknown,
        Attached,
        Detached
    }
}
