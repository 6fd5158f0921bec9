/*
 * Marks a property with a bundle key string, stored exactly as the constructor receives it.
 */
using System;

namespace IXRIRIX.Common.Presentation
{
    [AttributeUsage(AttributeTargets.Property)]
    public class FromBundleAttribute : Attribute
    {
        public string BundleKey { get; }

        public FromBundleAttribute(string bundleKey)
        {
            BundleKey = bundleKey;
        }
    }
}
