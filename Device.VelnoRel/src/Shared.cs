/*
 * Holds a static array of five role names shared across the assembly.
 */
namespace Device.VelnoRel
{
    class Shared
    {
        public static readonly string[] SupportedRoles =
        {
            "Call Center Agent", "Call Center Supervisor",
            "Site Manager", "Office Manager", "Super User"
        };
    }
}
