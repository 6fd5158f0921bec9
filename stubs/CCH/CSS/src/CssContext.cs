// Stand-in for CSS's CssContext: here the CCH client runs in this process; its central window shows the record it opened.
using System.Windows.Forms;
using MYOB.CSSInterface;

namespace MYOB.CSS
{
    public class CssContext : ICSSContext, ICSSHost
    {
        public static ICSSContext Instance { get; } = new CssContext();

        private Form _centralForm;

        public ICSSHost Host => this;

        public Form CentralForm => _centralForm ?? (_centralForm = new Form { Text = "CCH" });

        public void OpenContact(int contactId)
        {
            CentralForm.Text = "CCH - Contact " + contactId;
        }

        public void OpenEmployee(int employeeId)
        {
            CentralForm.Text = "CCH - Employee " + employeeId;
        }
    }
}
