/*
 * Configuration fragment that contributes only a visual separator: one untitled content section
 * holding a single Separator element. It has no values and does not override SetLoaded.
 */
using MyWebWindow;
using IXRIRIX.Common;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Common.X.ConfigContent;
using IXRIRIX.Presentation.Fragments.Configuration;
using IXRIRIX.Presentation.X.Misc;
using IXRIRIX.Presentation.X.Views;

namespace IXRIRIX.Presentation.X.Fragments.Configuration
{
    [ConfigFragment(ConfigFragmentType.Separator)]
    public class SeparatorCfgFragment : BaseCfgFragment
    {
        private readonly ContentElement _sep;

        public SeparatorCfgFragment(BaseView parent)
            : base(parent, ConfigFragmentType.Separator)
        {
            _sep = ContentElement.CreateWithNewId("Separator");
        }

        public override Content[] CreateContent()
        {
            // The null title gives the section no heading text.
            return new[] { new Content(null, new[] { _sep }) };
        }
    }
}
