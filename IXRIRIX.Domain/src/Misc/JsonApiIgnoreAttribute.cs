/*
 * Property-only marker attribute with no members; its presence alone carries meaning.
 */
using System;

namespace IXRIRIX.Domain.Misc
{
    [AttributeUsage(AttributeTargets.Property)]
    public class JsonApiIgnoreAttribute : Attribute
    {
    }
}
