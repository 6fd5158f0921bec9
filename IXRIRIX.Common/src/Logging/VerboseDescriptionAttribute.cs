/*
 * Marks methods, such as Area.ToString, and carries no data of its own.
 */
using System;

namespace IXRIRIX.Common.Logging
{
    [AttributeUsage(AttributeTargets.Method)]
    public class VerboseDescriptionAttribute : Attribute
    {
    }
}
