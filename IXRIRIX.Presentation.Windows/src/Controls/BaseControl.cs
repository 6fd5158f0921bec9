using System.Windows.Forms;
using IXRIRIX.Common.Presentation;

namespace IXRIRIX.Presentation.Windows.Controls
{
    // Base of the WinForms fragments: a UserControl that is an IFragment of the view hosting it.
    public class BaseControl : UserControl, IFragment
    {
        public virtual void Attached()
        {
        }

        public virtual void Detached()
        {
        }

        // Called when the hosting view is pinned.
        public virtual void Pinned()
        {
        }

        // Frees what the fragment holds (subscriptions, schedulers) when the control is disposed.
        protected virtual void InnerDispose()
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                InnerDispose();
            base.Dispose(disposing);
        }
    }
}
