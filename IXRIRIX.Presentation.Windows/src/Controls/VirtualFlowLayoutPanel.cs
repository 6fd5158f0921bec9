using System.Windows.Forms;

namespace IXRIRIX.Presentation.Windows.Controls
{
    // A double-buffered FlowLayoutPanel, so repopulating its buttons does not flicker.
    public class VirtualFlowLayoutPanel : FlowLayoutPanel
    {
        public VirtualFlowLayoutPanel()
        {
            DoubleBuffered = true;
        }
    }
}
