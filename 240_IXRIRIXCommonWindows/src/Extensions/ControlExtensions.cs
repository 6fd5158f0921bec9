using System;
using System.Windows.Forms;

namespace IXRIRIX.Common.Windows.Extensions
{
    public static class ControlExtensions
    {
        // Runs the action on the control's UI thread, inline when already there.
        public static void SmartInvoke(this Control control, Action action)
        {
            if (control.InvokeRequired)
            {
                control.Invoke(action);
            }
            else
            {
                action();
            }
        }
    }
}
