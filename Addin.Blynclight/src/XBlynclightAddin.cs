using IXRIRIX.AddinHost;
using IXRIRIX.Common.Addin;

namespace Addin.Blynclight
{
    // The light has no settings, so this generation shows no settings page.
    [AddinDescription(AddinId, Description = AddinDescription)]
    public class XBlynclightAddin : BaseBlynclightAddin
    {
        public XBlynclightAddin(IAddinHost addinHost) : base(addinHost)
        {
        }
    }
}
