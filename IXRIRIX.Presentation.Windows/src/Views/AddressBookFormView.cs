using System.Drawing;
using System.Windows.Forms;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Presentation.Windows.Fragments;

namespace IXRIRIX.Presentation.Windows.Views
{
    // Contact lookup: the address book search over the CRM add-ins and the other sources.
    public class AddressBookFormView : FormView
    {
        public AddressBookFormView(IViewPresenter presenter)
        {
            Text = "Address Book";
            ClientSize = new Size(480, 600);
            Controls.Add(Search);
            presenter.View = this;
        }

        public AddressBookSearchControlFragment Search { get; } = new AddressBookSearchControlFragment { Dock = DockStyle.Fill };
    }
}
