using System.Windows.Forms;

namespace IXRIRIX.Presentation.Windows.Controls
{
    // Hosts the preview of the selected item.
    public class PreviewHostControl : UserControl
    {
        // A preview content; while it is busy (a call action in progress) no other item may be selected.
        public interface IContentControl
        {
            bool CanSelectAnotherItem { get; }
        }
    }
}
