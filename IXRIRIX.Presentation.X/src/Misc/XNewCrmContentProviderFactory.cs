/*
 * Creates an XCrmContent from the title and configuration; the isLegacy flag is not used.
 */
using IXRIRIX.Common.CrmAddin;

namespace IXRIRIX.Presentation.X.Misc
{
    public class XNewCrmContentProviderFactory : ICrmContentProviderFactory
    {
        public virtual ICrmContent CreateContent(string title, bool isLegacy, ICrmConfiguration config)
        {
            return new XCrmContent(title, config);
        }
    }
}
