/*
 * Declares a fragment that is given add-in choices write-only, with the chosen add-in id readable
 * and settable.
 */
using IXRIRIX.Common.Presentation;
using IXRIRIX.Presentation.ViewModels;

namespace IXRIRIX.Presentation.Fragments.Configuration
{
    public interface IPemanentContactsCfgFragment : IFragment
    {
        CrmAddinInfoViewModel[] PermanentAddins { set; }
        string PermanentAddinId { get; set; }
    }
}
