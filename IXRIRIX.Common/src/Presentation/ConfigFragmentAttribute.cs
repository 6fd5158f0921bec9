/*
 * Marks a class with the ConfigFragmentType value given to the constructor, exposed read-only
 * through FragmentType.
 */
using System;

namespace IXRIRIX.Common.Presentation
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ConfigFragmentAttribute : Attribute
    {
        public ConfigFragmentType FragmentType { get; }

        public ConfigFragmentAttribute(ConfigFragmentType fragmentType)
        {
            FragmentType = fragmentType;
        }
    }
}
