/*
 * Marks a property with a destination property name, plus optional parameter property names and a
 * format string set through named arguments.
 */
using System;

namespace IXRIRIX.Common.Presentation
{
    /// <summary>
    /// AllowMultiple lets one property carry several of these attributes, one per destination
    /// property.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
    public class TranslatableAttribute : Attribute
    {
        public string DstPropertyName { get; }

        public string[] ParameterProperties { get; set; }

        public string FormattedString { get; set; }
        

        public TranslatableAttribute(string dstPropertyName)
        {
            DstPropertyName = dstPropertyName;

        }
    }
}
