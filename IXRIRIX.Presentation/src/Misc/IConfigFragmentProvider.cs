/*
 * Creates a configuration fragment for a given configuration fragment type and returns it as a
 * plain fragment.
 */
using IXRIRIX.Common;
using IXRIRIX.Common.Presentation;

namespace IXRIRIX.Presentation.Misc
{
    public interface IConfigFragmentProvider
    {
        IFragment CreateConfigFragment(ConfigFragmentType configElementType);
    }
}
