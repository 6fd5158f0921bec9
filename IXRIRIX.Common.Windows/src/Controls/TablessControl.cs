using System.Drawing;
using System.Windows.Forms;

namespace IXRIRIX.Common.Windows.Controls
{
    // A TabControl without a visible tab strip; pages are switched from code through SelectedTab.
    public class TablessControl : TabControl
    {
        public TablessControl()
        {
            Appearance = TabAppearance.FlatButtons;
            ItemSize = new Size(0, 1);
            SizeMode = TabSizeMode.Fixed;
        }
    }
}
