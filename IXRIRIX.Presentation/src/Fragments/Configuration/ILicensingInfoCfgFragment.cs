/*
 * Declares a display-only fragment that is handed the license pack text and license detail text.
 */
using IXRIRIX.Common.Presentation;

namespace IXRIRIX.Presentation.Fragments.Configuration
{
    public interface ILicensingInfoCfgFragment : IFragment
    {
        string LicensePacks { set; }
        string LicenseDetails { set; }
    }
}
