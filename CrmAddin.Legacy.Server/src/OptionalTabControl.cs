/*
 * Hides the tab strip when fewer than two tabs exist, except in the designer, by intercepting
 * rectangle adjustment.
 */
using System;
using System.Windows.Forms;

namespace CrmAddin.Legacy.Server;

public class OptionalTabControl : TabControl
{
    protected override void WndProc(ref Message m)
    {
        if ((m.Msg == 0x1328) && // TCM_ADJUSTRECT
            !DesignMode && (2 > TabCount))
        {
            // Skipping the base call leaves the rectangle unadjusted, so pages fill the whole
            // control.
            m.Result = new IntPtr(1);
            return;
        }
        base.WndProc(ref m);
    }
}
