/*
 * Declares a fragment with one number-correction flag that callers read and set.
 */
using IXRIRIX.Common.Presentation;

namespace IXRIRIX.Presentation.Fragments.Configuration
{
    public interface IAssistedDialingCfgFragment : IFragment
    {
        bool UseAutomaticNumberCorrection { get; set; }
    }
}
