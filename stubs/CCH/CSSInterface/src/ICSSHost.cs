// Stand-in for CSSInterface's host: the running CCH client's window and the records it opens.
using System.Windows.Forms;

namespace MYOB.CSSInterface
{
    public interface ICSSHost
    {
        Form CentralForm { get; }

        void OpenContact(int contactId);

        void OpenEmployee(int employeeId);
    }
}
