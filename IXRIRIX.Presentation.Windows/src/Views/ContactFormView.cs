using System.Drawing;
using System.Windows.Forms;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Presentation.Windows.Fragments;

namespace IXRIRIX.Presentation.Windows.Views
{
    // Shows one contact (the view state's "#ContactModel"): its preview and its related CRM data.
    public class ContactFormView : FormView
    {
        public ContactFormView(IViewPresenter presenter)
        {
            Text = "Contact";
            ClientSize = new Size(420, 480);
            Controls.Add(new RelatedDataFullControlFragment { Dock = DockStyle.Fill });
            Controls.Add(new ContactPreviewControlFragment { Dock = DockStyle.Top, AutoSize = true, ShowTel = true });
            presenter.View = this;
        }
    }
}
