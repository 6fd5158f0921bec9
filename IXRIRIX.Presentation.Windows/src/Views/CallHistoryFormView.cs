using System.Drawing;
using System.Windows.Forms;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Presentation.Windows.Fragments;

namespace IXRIRIX.Presentation.Windows.Views
{
    // The call history list in its own window.
    public class CallHistoryFormView : FormView
    {
        public CallHistoryFormView(IViewPresenter presenter)
        {
            Text = "Call History";
            ClientSize = new Size(800, 600);
            Controls.Add(CallHistory);
            presenter.View = this;
        }

        public CallHistoryControlFragment CallHistory { get; } = new CallHistoryControlFragment { Dock = DockStyle.Fill };
    }
}
